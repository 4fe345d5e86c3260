/*
 * Registers XmlProcessorService with the service control manager at install time, under the
 * LocalSystem account, to start automatically at boot.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ExtratorXml.Services
{
    [RunInstaller(true)]
    public class XmlServiceInstaller : Installer
    {
        public XmlServiceInstaller()
        {
            var processInstaller = new ServiceProcessInstaller();
            var serviceInstaller = new ServiceInstaller();

            // Configurações do serviço
            processInstaller.Account = ServiceAccount.LocalSystem;

            serviceInstaller.DisplayName = "XML Processor Service";
            // Must equal the ServiceName set in XmlProcessorService's constructor.
            serviceInstaller.ServiceName = "XmlProcessorService";
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            Installers.Add(serviceInstaller);
            Installers.Add(processInstaller);
        }
    }
}
