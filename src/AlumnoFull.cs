/// <summary>
/// Holds one student's data as plain public fields, with no methods or checks. It covers name,
/// username, avatar name, a level and exercise progress pair, experience and coin totals, a course
/// name, and answers for particular exercises. It also has a byte counter for each exercise of
/// levels 1 to 4, so each count is limited to 0–255. A reader fills and reads these fields
/// directly.
/// </summary>
public class AlumnoFull
{
    public string Nombre;

    public string Usuario;
    public string NombreAvatar;
    
    public byte ProgresoNivel;
    public byte ProgresoEjercicio;

    public int Experiencia;
    public int Emoticoins;
    
    public byte N1Ej1PuntuacionEmos;
    public byte N1Ej1Veces;
    public byte N1Ej2Veces;
    public byte N1Ej3Veces;
    public byte N1Ej4Veces;
    public byte N1Ej5Veces;
    public byte N1Ej6Veces;
    public byte N1Ej7Veces;
    public byte N1Ej8Veces;
    public string N2Ej7Fortalezas;
    public byte N2Ej1Veces;
    public byte N2Ej2Veces;
    public byte N2Ej3Veces;
    public byte N2Ej4Veces;
    public byte N2Ej5Veces;
    public byte N2Ej6Veces;
    public byte N2Ej7Veces;
    public byte N2Ej8Veces;
    public string N3Ej1TopsPiramides;
    public byte N3Ej4TecnicaFav;
    public byte N3Ej1Veces;
    public byte N3Ej2Veces;
    public byte N3Ej3Veces;
    public byte N3Ej4Veces;
    public byte N3Ej5Veces;
    public byte N3Ej6Veces;
    public byte N3Ej7Veces;
    public byte N3Ej8Veces;
    public string N4Ej1SemAcertados;
    public byte N4Ej3Estrategia;
    public byte N4Ej3ValoracionEstrat;
    public string N4Ej6Ingrediente;
    public byte N4Ej6OpcionDedica;
    public string N4Ej7CosasAprendidas;
    public byte N4Ej1Veces;
    public byte N4Ej2Veces;
    public byte N4Ej3Veces;
    public byte N4Ej4Veces;
    public byte N4Ej5Veces;
    public byte N4Ej6Veces;
    public byte N4Ej7Veces;
    public byte N4Ej8Veces;

    public string NombreCurso;
}
