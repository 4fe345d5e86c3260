using ExtratorXml.Services;
using System.ServiceProcess;

namespace ExtratorXml;

internal static class Program
{
    /// <summary>
    /// Ponto de entrada: inicia o serviço do Windows.
    /// </summary>
    static void Main()
    {
        ApplicationConfiguration.Initialize();
        ServiceBase.Run(new XmlProcessorService());
    }
}
