/*
 * Builds a throwaway test environment: a random temporary folder that becomes the process working
 * directory, XML files with chosen contents and write times, a config.json pointing at those
 * folders, and a real FTP server on a free loopback port. The FTP server's received zips can be
 * read back. Tests create one per test in a using block. They call PrepararPastas, or Xml and
 * GravarConfig, then IniciarFtp before the transfer runs, and they inspect the results through
 * ZipRecebido. Dispose restores the working directory and removes everything.
 */
using ExtratorXml.Entities;
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

// O config.json é lido da pasta de trabalho: os testes não rodam em paralelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExtratorXml.Tests;

/// <summary>
/// Pasta temporária com config.json, pastas de XML e um servidor FTP real (pyftpdlib) em loopback.
/// </summary>
public sealed class Ambiente : IDisposable
{
    public const string Autorizada = "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\"><protNFe><infProt><cStat>100</cStat></infProt></protNFe></nfeProc>";

    public readonly string Pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    private readonly int porta = PortaLivre();
    public string Servidor => $"127.0.0.1:{porta}";
    private readonly string pastaAnterior = Directory.GetCurrentDirectory();
    private Process? ftp;

    public Ambiente()
    {
        // Switching the working directory to Pasta is what lets the code under test find
        // config.json here. The user and password set below match the ones IniciarFtp gives the
        // FTP server.
        Directory.SetCurrentDirectory(Pasta);
        Environment.SetEnvironmentVariable("EXTRATORXML_SERVIDOR", Servidor);
        Environment.SetEnvironmentVariable("EXTRATORXML_USUARIO", "loja");
        Environment.SetEnvironmentVariable("EXTRATORXML_SENHA", "segredo");
    }

    /// <summary>procEventoNFe: o pedido (evento) sem cStat, depois a resposta (retEvento) com ele.</summary>
    public static string Evento(string tpEvento, string cStat) =>
        $"<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><evento><infEvento><tpEvento>{tpEvento}</tpEvento></infEvento></evento>" +
        $"<retEvento><infEvento><cStat>{cStat}</cStat><tpEvento>{tpEvento}</tpEvento></infEvento></retEvento></procEventoNFe>";

    /// <summary>
    /// Binding to port 0 makes the OS pick a free port. The listener is stopped at once, so the FTP
    /// server started later can bind the same number.
    /// </summary>
    private static int PortaLivre()
    {
        var escuta = new TcpListener(IPAddress.Loopback, 0);
        escuta.Start();
        var porta = ((IPEndPoint)escuta.LocalEndpoint).Port;
        escuta.Stop();
        return porta;
    }

    public string Xml(string pasta, string nome, string conteudo, DateTime gravadoEm)
    {
        var caminho = Path.Combine(Pasta, pasta, nome);
        Directory.CreateDirectory(Path.GetDirectoryName(caminho)!);
        File.WriteAllText(caminho, conteudo);
        // Tests stamp the write time explicitly because the searches keep or drop files by month,
        // as the tests with this month's and two-month-old files show.
        File.SetLastWriteTime(caminho, gravadoEm);
        return caminho;
    }

    /// <summary>Quatro pastas: 2 autorizadas em Enviadas, 1 em Enviadas2 com o mesmo nome de uma delas, 1 cancelamento numa subpasta de Canceladas, 1 NF-e.</summary>
    public void PrepararPastas(DateTime gravadoEm)
    {
        Xml("Enviadas", "a.xml", Autorizada, gravadoEm);
        Xml("Enviadas", "b.xml", Autorizada, gravadoEm);
        // This file has the same name as Enviadas/a.xml. The tests expect both in one Enviadas
        // zip, with the second renamed a_2.xml.
        Xml("Enviadas2", "a.xml", Autorizada, gravadoEm);
        Xml(Path.Combine("Canceladas", "2024"), "d.xml", Evento("110111", "135"), gravadoEm);
        Xml("Nfe", "e.xml", Autorizada, gravadoEm);
        GravarConfig("Enviadas", "Enviadas2", "Canceladas", "Nfe");
    }

    public void GravarConfig(string enviadas, string enviadas2, string canceladas, string nfe) =>
        File.WriteAllText(Path.Combine(Pasta, @"C:\ExtractorXml\config.json"), JsonSerializer.Serialize(new Config
        {
            NomeDoCliente = "Loja",
            NumeroDoCaixa = "7",
            CaminhoDosArquivosXmlEnviados = Path.Combine(Pasta, enviadas),
            CaminhoDosArquivosXmlEnviados2 = Path.Combine(Pasta, enviadas2),
            CaminhoDosArquivosXmlCancelados = Path.Combine(Pasta, canceladas),
            CaminhosDosArquivosXmlNFE = Path.Combine(Pasta, nfe)
        }));

    public void IniciarFtp()
    {
        Directory.CreateDirectory(Path.Combine(Pasta, "ftp", "xmls"));
        // -w allows uploads and -d sets the served root, so uploads land under Pasta/ftp. The xmls
        // folder is created beforehand because ZipRecebido looks for the zips inside it.
        ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            $"-m pyftpdlib -i 127.0.0.1 -p {porta} -w -d {Path.Combine(Pasta, "ftp")} -u loja -P segredo")
        { UseShellExecute = false, RedirectStandardError = true });
        // Reading stderr asynchronously keeps the redirected pipe drained, so the server cannot
        // block on a full buffer.
        ftp!.BeginErrorReadLine();
        // Blocks until a TCP connect succeeds, meaning the server is listening, or times out after
        // the default 20 seconds.
        Esperar(() =>
        {
            try { using (new TcpClient("127.0.0.1", porta)) return true; }
            catch (SocketException) { return false; }
        });
    }

    /// <summary>Nomes das entradas do zip recebido pelo servidor em xmls/Loja/{mes}/{tipo}/, ou null se não chegou.</summary>
    public string[]? ZipRecebido(string mes, string tipo)
    {
        // The folder name Loja and the caixa number 7 come from the values GravarConfig writes to
        // config.json.
        var zip = Path.Combine(Pasta, "ftp", "xmls", "Loja", mes, tipo, $"CAIXA_7_{tipo}_xmls_{mes}.zip");
        if (!File.Exists(zip)) return null;
        using var arquivo = ZipFile.OpenRead(zip);
        // Entry names are sorted ordinally, so the assertions can compare against a fixed array
        // regardless of the order inside the zip.
        return arquivo.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray();
    }

    public static void Esperar(Func<bool> condicao, int segundos = 20)
    {
        var limite = DateTime.UtcNow.AddSeconds(segundos);
        // The condition is always checked at least once, then every 200 ms. The method throws only
        // when the deadline has passed and the condition is still false.
        while (!condicao())
        {
            if (DateTime.UtcNow > limite) throw new TimeoutException("Condição não atingida a tempo.");
            Thread.Sleep(200);
        }
    }

    public void Dispose()
    {
        // The working directory is moved back out of Pasta before Pasta is deleted. The FTP server
        // is killed first so it releases its files.
        Directory.SetCurrentDirectory(pastaAnterior);
        if (ftp != null && !ftp.HasExited) ftp.Kill();
        Directory.Delete(Pasta, true);
    }
}
