// Replaces the admin backend for running here: it answers the app's PHP scripts on
// http://localhost/ from data kept in memory, loaded from datos.json at start.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ServidorAdmin;

public class Cuenta { public int Id; public string Nombre, Email, Password, InvitadoPor; public int Nivel; }
public class Colegio { public int Id, AnyadidoPorId; public string Nombre, Localidad, Provincia, AnyadidoPor; }
public class Clase { public int Id, IdColegio; public string Nombre; }
public class Alumno
{
    public int Id, IdClase, AnyadidoPorId;
    public string Nombre, Email, Password, AnyadidoPor;
    public Dictionary<string, object> Progreso = new Dictionary<string, object>();
}
public class Autorizado { public int Id, IdClase, Habilitado, EsProfesor; public string Email; }

public class Datos
{
    public List<Cuenta> Cuentas = new List<Cuenta>();
    public List<Colegio> Colegios = new List<Colegio>();
    public List<Clase> Clases = new List<Clase>();
    public List<Alumno> Alumnos = new List<Alumno>();
    public List<Autorizado> Autorizados = new List<Autorizado>();
}

public static class Servidor
{
    public static Datos D { get; private set; }
    /// <summary>While set, every script fails as PHP does when the database can't be reached.</summary>
    public static bool SinBaseDeDatos;
    private static readonly Dictionary<string, int> sesiones = new Dictionary<string, int>();
    private static HttpListener escucha;

    // The student's progress fields, in the order of the report's reply; the texts start empty, the numbers at 0.
    private static readonly string[] Progreso = new[] { "NOMBREAVATAR", "PROGRESONIVEL", "PROGRESOEJERCICIO", "EXPERIENCIA", "EMOTICOINS", "N1EJ1PUNTUACIONEMOS" }
        .Concat(Veces(1)).Append("N2EJ7FORTALEZAS").Concat(Veces(2)).Concat(new[] { "N3EJ1TOPSPIRAMIDES", "N3EJ4TECNICAFAV" }).Concat(Veces(3))
        .Concat(new[] { "N4EJ1SEMACERTADOS", "N4EJ3ESTRATEGIA", "N4EJ3VALORACIONESTRAT", "N4EJ6INGREDIENTE", "N4EJ6OPCIONDEDICA", "N4EJ7COSASAPRENDIDAS" })
        .Concat(Veces(4)).ToArray();
    private static readonly string[] Textos = { "NOMBREAVATAR", "N2EJ7FORTALEZAS", "N3EJ1TOPSPIRAMIDES", "N4EJ1SEMACERTADOS", "N4EJ6INGREDIENTE", "N4EJ7COSASAPRENDIDAS" };

    private static IEnumerable<string> Veces(int territorio) => Enumerable.Range(1, 8).Select(n => "T" + territorio + "N" + n + "Veces");

    public static void Main()
    {
        Iniciar();
        Console.WriteLine("Escuchando en http://localhost/ (Ctrl+C para terminar)");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Lays the data anew from datos.json, forgets the sessions and listens if it wasn't.</summary>
    public static void Iniciar()
    {
        lock (sesiones)
        {
            string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "datos.json"));
            D = JsonSerializer.Deserialize<Datos>(json, new JsonSerializerOptions { IncludeFields = true });
            sesiones.Clear();
            SinBaseDeDatos = false;
        }
        if (escucha != null) return;
        escucha = new HttpListener();
        escucha.Prefixes.Add("http://localhost:80/");
        escucha.Start();
        HttpListener l = escucha;
        Task.Run(async () =>
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { return; }
                Atender(ctx);
            }
        });
    }

    public static void Detener()
    {
        escucha?.Close();
        escucha = null;
    }

    private static void Atender(HttpListenerContext ctx)
    {
        string respuesta;
        using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
        {
            NameValueCollection f = HttpUtility.ParseQueryString(r.ReadToEnd());
            try
            {
                lock (sesiones) respuesta = Responder(Path.GetFileName(ctx.Request.Url.AbsolutePath), f);
            }
            catch (Exception e)
            {
                // As PHP would, a failed script answers with an error page and the server goes on.
                ctx.Response.StatusCode = 500;
                respuesta = "<br />\n<b>Fatal error</b>: " + e.Message + "<br />";
            }
        }
        if (respuesta == null) ctx.Response.StatusCode = 404;
        byte[] cuerpo = Encoding.UTF8.GetBytes(respuesta ?? "");
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        ctx.Response.OutputStream.Write(cuerpo);
        ctx.Response.Close();
    }

    /// <summary>The reply to one script; null for a script it doesn't have.</summary>
    public static string Responder(string script, NameValueCollection f)
    {
        if (SinBaseDeDatos) return "<br />\n<b>Warning</b>:  mysqli_connect(): No se puede conectar con la base de datos<br />";
        if (script == "EmoAdmLoginGET_V2.php")
        {
            Cuenta c = D.Cuentas.FirstOrDefault(c => Igual(c.Email, f["email"]) && c.Password == f["password"]);
            if (c == null) return "";
            string token = Guid.NewGuid().ToString("N");
            sesiones[token] = c.Id;
            return Campos(("ID", c.Id), ("TOKEN", token), ("SUPERADMIN", c.Nivel), ("NOMBRE", c.Nombre), ("EMAIL", c.Email));
        }
        if (!sesiones.TryGetValue(f["TokenSesion"] ?? "", out int idSesion) || f["IdAdmin"] != idSesion.ToString()) return "";
        int id = Entero(f["Id"]);
        int limite = f["LimiteResults"] == null ? int.MaxValue : Entero(f["LimiteResults"]);
        switch (script)
        {
            case "EmoAdmAdminsGET_V2.php":
                return Registros(D.Cuentas.Where(c => Contiene(c.Nombre, f["Nombre"]) && Contiene(c.Email, f["Email"])).Take(limite),
                    c => Campos(("ID", c.Id), ("NOMBRE", c.Nombre), ("EMAIL", c.Email), ("SUPERADMIN", c.Nivel), ("INVITADOPOR", c.InvitadoPor)));
            case "EmoAdmAdminsPOST_V2.php":
                if (D.Cuentas.Any(c => Igual(c.Email, f["Email"]))) return "EXISTE";
                D.Cuentas.Add(new Cuenta { Id = Nuevo(D.Cuentas.Select(c => c.Id)), Nombre = f["Nombre"], Email = f["Email"], Password = f["Password"], Nivel = Entero(f["Superadmin"]), InvitadoPor = f["Anyadido"] });
                return "OK";
            case "EmoAdmAdminsUPD_V2.php":
                if (D.Cuentas.Any(c => c.Id != id && Igual(c.Email, f["Email"]))) return "EXISTE";
                foreach (Cuenta c in D.Cuentas.Where(c => c.Id == id))
                {
                    c.Nombre = f["Nombre"];
                    c.Email = f["Email"];
                    c.Nivel = Entero(f["Superadmin"]);
                    if (f["Password"] != "_") c.Password = f["Password"];
                }
                return "OK";
            case "EmoAdmAdminsDEL_V2.php":
                D.Cuentas.RemoveAll(c => c.Id == id);
                return "OK";

            case "EmoAdmColegiosGET_V2.php":
                return Registros(D.Colegios.Where(c => Contiene(c.Nombre, f["Nombre"]) && Contiene(c.Localidad, f["Localidad"]) && Contiene(c.Provincia, f["Provincia"])).Take(limite),
                    c => Campos(("ID", c.Id), ("NOMBRE", c.Nombre), ("LOCALIDAD", c.Localidad), ("PROVINCIA", c.Provincia), ("ANYADIDOPOR", c.AnyadidoPor), ("ANYADIDOPORID", c.AnyadidoPorId)));
            case "EmoAdmColegiosPOST_V2.php":
                if (D.Colegios.Any(c => MismoColegio(c, f))) return "EXISTE";
                Colegio nuevo = new Colegio { Id = Nuevo(D.Colegios.Select(c => c.Id)), Nombre = f["Nombre"], Localidad = f["Localidad"], Provincia = f["Provincia"], AnyadidoPor = f["Anyadido"], AnyadidoPorId = Entero(f["AnyadidoId"]) };
                D.Colegios.Add(nuevo);
                return nuevo.Id.ToString();
            case "EmoAdmColegiosUPD_V2.php":
                if (D.Colegios.Any(c => c.Id != id && MismoColegio(c, f))) return "EXISTE";
                foreach (Colegio c in D.Colegios.Where(c => c.Id == id))
                {
                    c.Nombre = f["Nombre"];
                    c.Localidad = f["Localidad"];
                    c.Provincia = f["Provincia"];
                }
                return "OK";
            case "EmoAdmColegiosDEL_V2.php":
                if (D.Clases.Any(c => c.IdColegio == id)) return "NOVACIO";
                D.Colegios.RemoveAll(c => c.Id == id);
                return "OK";

            case "EmoAdmClasesGET_V2.php":
                return Clases(D.Clases.Where(c => c.IdColegio == Entero(f["IdColegio"])));
            case "EmoAdmClasesProfeGET.php":
                string email = D.Cuentas.FirstOrDefault(c => c.Id == idSesion)?.Email;
                return Clases(D.Clases.Where(c => D.Autorizados.Any(a => a.IdClase == c.Id && Igual(a.Email, email) && a.Habilitado == 1 && a.EsProfesor == 1)));

            case "EmoAdmUsuariosGET_V2.php":
            case "EmoAdmAlumnosProfeGET.php":
                bool profe = script == "EmoAdmAlumnosProfeGET.php";
                return Registros(D.Alumnos.Where(a => a.IdClase == Entero(f["IdClase"])),
                    a => Campos(("ID", a.Id), ("NOMBRE", a.Nombre), ("EMAIL", a.Email), ("ANYADIDOPOR", a.AnyadidoPor), ("ANYADIDOPORID", a.AnyadidoPorId))
                        + (profe ? "|" + Campos(("NIVEL", Valor(a, "PROGRESONIVEL")), ("RETO", Valor(a, "PROGRESOEJERCICIO"))) : ""));
            case "EmoAdmUsuariosPOST_V2.php":
                if (D.Alumnos.Any(a => Igual(a.Email, f["Email"]))) return "EXISTE";
                D.Alumnos.Add(new Alumno { Id = Nuevo(D.Alumnos.Select(a => a.Id)), IdClase = Entero(f["IdClase"]), Nombre = f["Nombre"], Email = f["Email"], Password = f["Password"], AnyadidoPor = f["Anyadido"], AnyadidoPorId = Entero(f["AnyadidoId"]) });
                return "OK";
            case "EmoAdmUsuariosUPD_V2.php":
                if (D.Alumnos.Any(a => a.Id != id && Igual(a.Email, f["Email"]))) return "EXISTE";
                foreach (Alumno a in D.Alumnos.Where(a => a.Id == id))
                {
                    a.Nombre = f["Nombre"];
                    a.Email = f["Email"];
                    if (f["Password"] != "_") a.Password = f["Password"];
                }
                return "OK";
            case "EmoAdmUsuariosDEL_V2.php":
                D.Alumnos.RemoveAll(a => a.Id == id);
                return "OK";
            case "EmoAdmUsuariosFULL_V2.php":
                return Registros(D.Alumnos.Where(a => a.IdClase == Entero(f["IdClase"])), Completo);
            case "EmoAdmUsuariosColeFULL_V2.php":
                return Registros(D.Alumnos.Select(a => (a, c: D.Clases.FirstOrDefault(c => c.Id == a.IdClase))).Where(x => x.c?.IdColegio == Entero(f["IdCole"])),
                    x => Completo(x.a) + "|NOMBRECURSO:" + x.c.Nombre);

            case "EmoAdmAuthGET.php":
                IEnumerable<Autorizado> auts = D.Autorizados.Where(a => Contiene(a.Email, f["Email"]));
                auts = f["IdClase"] != null ? auts.Where(a => a.IdClase == Entero(f["IdClase"])) : auts.GroupBy(a => a.Email.ToLower()).Select(g => g.First());
                return Registros(auts.Take(limite), a => Campos(("EMAIL", a.Email), ("HABILITADO", a.Habilitado), ("ESPROFESOR", a.EsProfesor)));
            case "EmoAdmAuthPOST.php":
                int idClase = Entero(f["IdClase"]);
                if (D.Autorizados.Any(a => a.IdClase == idClase && Igual(a.Email, f["Email"]))) return "EXISTE";
                Autorizado aut = new Autorizado { Id = Nuevo(D.Autorizados.Select(a => a.Id)), Email = f["Email"], IdClase = idClase, Habilitado = Entero(f["Habilitado"]), EsProfesor = Entero(f["EsProfesor"]) };
                D.Autorizados.Add(aut);
                return aut.Id.ToString();
            case "EmoAdmAuthUPD.php":
                foreach (Autorizado a in D.Autorizados.Where(a => Igual(a.Email, f["Email"])))
                {
                    a.Habilitado = Entero(f["Habilitado"]);
                    a.EsProfesor = Entero(f["EsProfesor"]);
                }
                return "OK";
            case "EmoAdmAuthDEL.php":
                D.Autorizados.RemoveAll(a => Igual(a.Email, f["Email"]) && (f["IdClase"] == null || a.IdClase == Entero(f["IdClase"])));
                return "OK";
            default:
                return null;
        }
    }

    private static string Clases(IEnumerable<Clase> clases) =>
        Registros(clases, c => Campos(("ID", c.Id), ("NOMBRE", c.Nombre), ("IDCOLEGIO", c.IdColegio), ("COLEGIO", D.Colegios.FirstOrDefault(co => co.Id == c.IdColegio)?.Nombre)));

    private static string Completo(Alumno a) =>
        Campos(("NOMBRE", a.Nombre), ("USUARIO", a.Email)) + "|" + string.Join("|", Progreso.Select(k => k + ":" + Valor(a, k)));

    private static string Valor(Alumno a, string campo) =>
        a.Progreso.TryGetValue(campo, out object v) ? v.ToString() : Textos.Contains(campo) ? "" : "0";

    private static bool MismoColegio(Colegio c, NameValueCollection f) =>
        Igual(c.Nombre, f["Nombre"]) && Igual(c.Localidad, f["Localidad"]) && Igual(c.Provincia, f["Provincia"]);

    private static string Registros<T>(IEnumerable<T> filas, Func<T, string> registro) => string.Join("||", filas.Select(registro));
    private static string Campos(params (string Clave, object Valor)[] campos) => string.Join("|", campos.Select(c => c.Clave + ":" + c.Valor));
    private static bool Contiene(string valor, string filtro) => string.IsNullOrEmpty(filtro) || (valor ?? "").Contains(filtro, StringComparison.OrdinalIgnoreCase);
    private static bool Igual(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    private static int Entero(string s) => int.TryParse(s, out int n) ? n : 0;
    private static int Nuevo(IEnumerable<int> ids) => ids.DefaultIfEmpty(0).Max() + 1;
}
