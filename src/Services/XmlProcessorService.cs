/*
 * Runs as a Windows service that triggers the XML upload once a month. OnStart creates a timer
 * whose first tick fires at once and then every six hours. Each tick checks that today is day 1
 * and that the control file does not already hold the current year-month. Only then does it run
 * XmlTransferService and write the year-month to the control file, so the day's remaining ticks
 * are skipped. The control file path is fixed in the constructor, next to the executable.
 */
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace ExtratorXml.Services
{
    public class XmlProcessorService : ServiceBase
    {
        private System.Threading.Timer? timer;
        /// <summary>
        /// Text file holding the last processed year-month in yyyy-MM form; the check and mark
        /// helpers both read or write it.
        /// </summary>
        private readonly string controleProcessamentoPath;

        public XmlProcessorService()
        {
            // Configurações inicializam aqui
            EventLog.WriteEntry("XmlProcessorService", "Buscando arquivo do ultimo processamento.", 
                System.Diagnostics.EventLogEntryType.Information);
            // Must equal the service name XmlServiceInstaller registers, so the installed service
            // and this class share one name.
            ServiceName = "XmlProcessorService";

            // Caminho para arquivo de controle na mesma pasta do executável
            var exePath = AppContext.BaseDirectory;
            controleProcessamentoPath = Path.Combine(exePath, "ultimo_processamento.txt");
            
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                EventLog.WriteEntry("XmlProcessorService", "Serviço iniciado. Timer configurado para executar a cada 6 horas.", 
                    EventLogEntryType.Information);
                
                // Configura timer para 6 horas (21600000 ms)
                timer = new System.Threading.Timer(VerificarEExecutar, null, TimeSpan.Zero, TimeSpan.FromHours(6));
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("XmlProcessorService", $"Erro ao iniciar serviço: {ex.Message}", 
                    EventLogEntryType.Error);
            }
        }

        protected override void OnStop()
        {
            // Null-conditional because OnStart may have failed before the timer was created.
            timer?.Dispose();
            EventLog.WriteEntry("XmlProcessorService", "Serviço parado.", 
                EventLogEntryType.Information);
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; it catches everything, because an unhandled
        /// exception there would end the process.
        /// </summary>
        private void VerificarEExecutar(object? state)
        {
            try
            {
                var hoje = DateTime.Now;
                // Current year-month in yyyy-MM form, compared with the control file's trimmed
                // contents.
                var mesAno = hoje.ToString("yyyy-MM");

                EventLog.WriteEntry("XmlProcessorService", $"Verificação executada às {hoje:dd/MM/yyyy HH:mm}", 
                    EventLogEntryType.Information);

                // Verifica se é dia 01
                if (hoje.Day == 1)
                {
                    // Verifica se já executou este mês
                    if (!JaProcessouEsteMes(mesAno))
                    {
                        EventLog.WriteEntry("XmlProcessorService", "Dia 1 detectado! Iniciando processamento dos XMLs...", 
                            EventLogEntryType.Information);

                        // Executa o processamento principal
                        var transferService = new XmlTransferService();
                        // If this throws, the catch below logs it and MarcarComoProcessado is
                        // skipped, so the next tick on the same day 1 tries again.
                        transferService.TransferirXmlsParaServidor();

                        // Marca como processado
                        MarcarComoProcessado(mesAno);

                        EventLog.WriteEntry("XmlProcessorService", "Processamento mensal concluído com sucesso!", 
                            EventLogEntryType.Information);
                    }
                    else
                    {
                        EventLog.WriteEntry("XmlProcessorService", "Dia 1 detectado, mas já foi processado este mês.", 
                            EventLogEntryType.Information);
                    }
                }
                else
                {
                    EventLog.WriteEntry("XmlProcessorService", $"Verificação concluída - Aguardando dia 1 (hoje é dia {hoje.Day}).", 
                        EventLogEntryType.Information);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("XmlProcessorService", $"Erro durante verificação: {ex.Message}", 
                    EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// True only when the control file exists and its trimmed text equals mesAno; a missing
        /// file or a read error counts as not processed, so processing would run.
        /// </summary>
        private bool JaProcessouEsteMes(string mesAno)
        {
            try
            {
                if (File.Exists(controleProcessamentoPath))
                {
                    var ultimoProcessamento = File.ReadAllText(controleProcessamentoPath).Trim();
                    return ultimoProcessamento == mesAno;
                }
                return false;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("XmlProcessorService", $"Erro ao verificar controle de processamento: {ex.Message}", 
                    EventLogEntryType.Warning);
                return false;
            }
        }

        /// <summary>
        /// Overwrites the control file with mesAno; a write failure is only logged and leaves the
        /// file as it was, so a later day-1 tick would process again.
        /// </summary>
        private void MarcarComoProcessado(string mesAno)
        {
            try
            {
                File.WriteAllText(controleProcessamentoPath, mesAno);
                EventLog.WriteEntry("XmlProcessorService", $"Controle atualizado: processamento realizado em {mesAno}", 
                    EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("XmlProcessorService", $"Erro ao salvar controle de processamento: {ex.Message}", 
                    EventLogEntryType.Warning);
            }
        }
    }
}
