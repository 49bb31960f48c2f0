using Xunit;

// The tests share static state (the session, the loaded scene), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InformesTests
{
    [Fact]
    public void InterpretarTraduceLosCodigosDeUnaRespuesta()
    {
        GeneradorInformesScr g = new UnityEngine.GameObject().AddComponent<GeneradorInformesScr>();
        Assert.Equal("Cuerpo|Estímulo", g.Interpretar("N1EJ1_PALABRAS", "1,3"));
        Assert.Equal("Paso", g.Interpretar("N4EJ4_BONDAD1", (byte)2));
        Assert.Equal("", g.Interpretar("N1EJ1_PUNT", (byte)0));
    }
}
