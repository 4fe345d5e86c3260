/*
 * Tests of the transfer service called in-process: a full transfer to a real FTP server, the
 * searches for last month's valid and cancelled XMLs, a missing source folder and a missing
 * config.json. Files are stamped a month back so that they fall into last month.
 */
using ExtratorXml.Services;
using Xunit;

namespace ExtratorXml.Tests;

public class XmlTransferServiceTests
{
    /// <summary>
    /// AddMonths handles the year boundary; for example, a January date goes back to December of
    /// the previous year.
    /// </summary>
    private static readonly DateTime MesPassado = DateTime.Now.AddMonths(-1);
    private static readonly string NomeMesPassado = MesPassado.ToString("yyyy-MM");

    [Fact]
    public void TransferenciaEnviaUmZipPorTipoNasPastasDoServidor()
    {
        using var ambiente = new Ambiente();
        ambiente.PrepararPastas(MesPassado);
        ambiente.IniciarFtp();

        // A segunda vez as pastas já existem no servidor (550) e o envio segue
        new XmlTransferService().TransferirXmlsParaServidor();
        new XmlTransferService().TransferirXmlsParaServidor();

        // After two runs the Enviadas zip still holds exactly these three entries. Enviadas2 gets
        // no zip of its own because its file goes into the Enviadas one.
        Assert.Equal(new[] { "a.xml", "a_2.xml", "b.xml" }, ambiente.ZipRecebido(NomeMesPassado, "Enviadas"));
        Assert.Equal(new[] { "d.xml" }, ambiente.ZipRecebido(NomeMesPassado, "Canceladas"));
        Assert.Equal(new[] { "e.xml" }, ambiente.ZipRecebido(NomeMesPassado, "Nfe"));
        Assert.Null(ambiente.ZipRecebido(NomeMesPassado, "Enviadas2"));
    }

    [Fact]
    public void BuscaDeValidasPegaSoAutorizadasDoMesPassadoNaPastaDeCima()
    {
        using var ambiente = new Ambiente();
        var esperada = ambiente.Xml("v", "autorizada.xml", Ambiente.Autorizada, MesPassado);
        // Each decoy fails one rule: status 110 instead of 100, written this month, written two
        // months back, unparseable XML, or placed in a subfolder, which this search does not
        // enter.
        ambiente.Xml("v", "denegada.xml", Ambiente.Autorizada.Replace(">100<", ">110<"), MesPassado);
        ambiente.Xml("v", "deste_mes.xml", Ambiente.Autorizada, DateTime.Now);
        ambiente.Xml("v", "retrasado.xml", Ambiente.Autorizada, DateTime.Now.AddMonths(-2));
        ambiente.Xml("v", "ilegivel.xml", "<nfeProc><cStat>100", MesPassado);
        ambiente.Xml(Path.Combine("v", "sub"), "subpasta.xml", Ambiente.Autorizada, MesPassado);

        Assert.Equal(new[] { esperada }, new XmlTransferService().BuscarXmlsValidasDoMesPassado(Path.Combine(ambiente.Pasta, "v")));
    }

    [Fact]
    public void BuscaDeCanceladosPercorreSubpastasEPegaSoCancelamentoRegistrado()
    {
        using var ambiente = new Ambiente();
        // Only this file, with event type 110111 and status 135 and sitting in a subfolder, is
        // returned. The others differ in event type, status or month, or are not events.
        var esperado = ambiente.Xml(Path.Combine("c", "sub"), "cancelamento.xml", Ambiente.Evento("110111", "135"), MesPassado);
        ambiente.Xml("c", "carta_correcao.xml", Ambiente.Evento("110110", "135"), MesPassado);
        ambiente.Xml("c", "rejeitado.xml", Ambiente.Evento("110111", "573"), MesPassado);
        ambiente.Xml("c", "deste_mes.xml", Ambiente.Evento("110111", "135"), DateTime.Now);
        ambiente.Xml("c", "autorizada.xml", Ambiente.Autorizada, MesPassado);

        Assert.Equal(new[] { esperado }, new XmlTransferService().BuscarEventosXmlCanceladosDoMesPassado(Path.Combine(ambiente.Pasta, "c")));
    }

    [Fact]
    public void PastaInexistenteEhPuladaEAsOutrasSaoEnviadas()
    {
        using var ambiente = new Ambiente();
        ambiente.PrepararPastas(MesPassado);
        // The Enviadas path is replaced by a missing folder. The Enviadas zip then holds only
        // Enviadas2's a.xml, not renamed because no other name clashes with it.
        ambiente.GravarConfig("NaoExiste", "Enviadas2", "Canceladas", "Nfe");
        ambiente.IniciarFtp();

        new XmlTransferService().TransferirXmlsParaServidor();

        Assert.Equal(new[] { "a.xml" }, ambiente.ZipRecebido(NomeMesPassado, "Enviadas"));
        Assert.Equal(new[] { "e.xml" }, ambiente.ZipRecebido(NomeMesPassado, "Nfe"));
    }

    [Fact]
    public void SemConfigJsonATransferenciaLancaFileNotFoundException()
    {
        using var ambiente = new Ambiente();

        // Nothing wrote config.json in the working directory, so the transfer throws before any
        // upload.
        Assert.Throws<FileNotFoundException>(() => new XmlTransferService().TransferirXmlsParaServidor());
    }
}
