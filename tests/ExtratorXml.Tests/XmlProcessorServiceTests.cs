/*
 * End-to-end tests of the Windows service: the built exe runs under Mono with a faked clock set to
 * the first day of next month. The tests watch the event log files for a given message and then
 * stop the service. They then check the zips on the FTP server and the monthly control file. A
 * third test creates the assembly's installer by reflection and checks its registration settings.
 */
using ExtratorXml.Services;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using Xunit;

namespace ExtratorXml.Tests;

public class XmlProcessorServiceTests
{
    // O serviço só transfere no dia 1: roda com faketime no dia 1 do mês que vem, e os XMLs gravados agora são do "mês passado"
    private static readonly DateTime DiaUm = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1);
    private static readonly string MesDosXmls = DateTime.Now.ToString("yyyy-MM");

    /// <summary>Roda o exe como o README: xvfb-run, faketime e mono-service; para pelo arquivo de trava quando o log mostra a mensagem.</summary>
    private static void RodarServicoAte(Ambiente ambiente, string mensagem)
    {
        var log = Path.Combine(ambiente.Pasta, "log", "Application");
        var trava = Path.Combine(ambiente.Pasta, "servico.lock");
        // xvfb-run -a picks a free display and faketime fixes the clock at 10:00 on DiaUm.
        // mono-service runs in the foreground, uses Pasta as its working directory and writes its
        // PID to the lock file.
        var inicio = new ProcessStartInfo("xvfb-run",
            $"-a faketime \"{DiaUm:yyyy-MM-dd} 10:00:00\" mono-service --no-daemon -d:{ambiente.Pasta} -l:{trava} {Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExtratorXml.exe")}")
        { UseShellExecute = false };
        // Keeps file timestamps real under faketime, so XMLs written now still read as last month
        // from the faked day one.
        inicio.EnvironmentVariables["NO_FAKE_STAT"] = "1";
        // Mono then writes event log entries as files under the log folder, which registrou
        // searches for text.
        inicio.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.GetDirectoryName(log);
        Func<string, bool> registrou = texto => Directory.Exists(log) && Directory.GetFiles(log).Any(f => File.ReadAllText(f).Contains(texto));

        using var servico = Process.Start(inicio)!;
        try
        {
            Ambiente.Esperar(() => registrou(mensagem), 60);
        }
        finally
        {
            // The finally block runs even when waiting for the message times out, so the service
            // is always stopped via the PID in the lock file. kill sends the default termination
            // signal, and the wait for exit is capped at 30 seconds.
            Ambiente.Esperar(() => File.Exists(trava));
            Process.Start("kill", File.ReadAllText(trava).Trim())!.WaitForExit();
            servico.WaitForExit(30000);
        }
        // This message confirms an orderly stop. Deleting the logs afterwards keeps a later run in
        // the same test from matching old messages.
        Assert.True(registrou("Serviço parado."));
        Directory.Delete(log, true);
    }

    [Fact]
    public void ServicoNoDiaUmEnviaOsZipsUmaVezPorMes()
    {
        using var ambiente = new Ambiente();
        ambiente.PrepararPastas(DateTime.Now);
        ambiente.IniciarFtp();
        var controle = Path.Combine(ambiente.Pasta, "ultimo_processamento.txt");

        RodarServicoAte(ambiente, "Processamento mensal concluído com sucesso!");

        // Enviadas and Enviadas2 go into one Enviadas zip, with the duplicate a.xml renamed
        // a_2.xml. The control file then holds DiaUm's month.
        Assert.Equal(new[] { "a.xml", "a_2.xml", "b.xml" }, ambiente.ZipRecebido(MesDosXmls, "Enviadas"));
        Assert.Equal(new[] { "d.xml" }, ambiente.ZipRecebido(MesDosXmls, "Canceladas"));
        Assert.Equal(new[] { "e.xml" }, ambiente.ZipRecebido(MesDosXmls, "Nfe"));
        Assert.Equal(DiaUm.ToString("yyyy-MM"), File.ReadAllText(controle));

        // With the uploads removed, a second run on the same day one must skip the work, so
        // nothing reappears on the server.
        Directory.Delete(Path.Combine(ambiente.Pasta, "ftp", "xmls", "Loja"), true);
        RodarServicoAte(ambiente, "Dia 1 detectado, mas já foi processado este mês.");

        Assert.False(Directory.Exists(Path.Combine(ambiente.Pasta, "ftp", "xmls", "Loja")));
    }

    [Fact]
    public void ServicoComServidorForaDoArNaoMarcaOMesComoProcessado()
    {
        using var ambiente = new Ambiente();
        ambiente.PrepararPastas(DateTime.Now);

        // No FTP server is started, so the connection fails. The month must then stay unmarked, so
        // that a later run retries.
        RodarServicoAte(ambiente, "Erro durante verificação: Unable to connect to the remote server");

        Assert.False(File.Exists(Path.Combine(ambiente.Pasta, "ultimo_processamento.txt")));
    }

    [Fact]
    public void InstaladorRegistraOServicoComInicioAutomatico()
    {
        // Exactly one type must carry RunInstaller(true). Its installers must name the same
        // service as XmlProcessorService and set automatic start.
        var tipo = typeof(XmlProcessorService).Assembly.GetTypes()
            .Single(t => t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true);
        var instalador = (Installer)Activator.CreateInstance(tipo);

        var servico = instalador.Installers.OfType<ServiceInstaller>().Single();
        Assert.Equal(new XmlProcessorService().ServiceName, servico.ServiceName);
        Assert.Equal(ServiceStartMode.Automatic, servico.StartType);
        Assert.Single(instalador.Installers.OfType<ServiceProcessInstaller>());
    }
}
