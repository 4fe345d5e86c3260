/*
 * Collects last month's fiscal XML files from the configured local folders and uploads them,
 * zipped, to an FTP server. TransferirXmlsParaServidor loads the JSON config, then for each
 * TipoXml picks a folder and a search method from two dictionaries. The searches filter files by
 * last-write month and by a status read from each XML. Canceladas and Nfe are zipped and sent one
 * type at a time, while Enviadas and Enviadas2 are merged into one Enviadas upload at the end.
 * Each upload creates client, month and type folders on the server, sends the zip and deletes the
 * local copy.
 */
using ExtratorXml.Entities;
using ExtratorXml.Enums;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Text.Json;
using System.Xml.Linq;

namespace ExtratorXml.Services;

public class XmlTransferService
{
    /// <summary>
    /// Connection values are read from environment variables on every access and fall back to
    /// built-in literals when a variable is not set.
    /// </summary>
    private static string SERVER_IP => Environment.GetEnvironmentVariable("EXTRATORXML_SERVIDOR") ?? "203.0.113.10";
    private static string FTP_USERNAME => Environment.GetEnvironmentVariable("EXTRATORXML_USUARIO") ?? "FTP_USERNAME_PLACEHOLDER";
    private static string FTP_PASSWORD => Environment.GetEnvironmentVariable("EXTRATORXML_SENHA") ?? "FTP_PASSWORD_PLACEHOLDER";
    /// <summary>
    /// Root of every FTP path built here: /xmls/{client}/{month}/{type}.
    /// </summary>
    private const string SERVER_BASE_PATH = "/xmls";

    /// <summary>
    /// Any exception from the steps below is logged and rethrown, so a caller such as
    /// XmlProcessorService sees the failure. Types uploaded before the failure stay on the server.
    /// </summary>
    public void TransferirXmlsParaServidor()
    {
        try
        {
            EventLog.WriteEntry("XmlTransferService", "Iniciando transferência de XMLs para servidor", EventLogEntryType.Information);

            // Throws if the config file is missing or deserializes to null; the catch below logs
            // it and rethrows.
            var config = CarregarConfiguracao();

            // Mapeia tipos para caminhos
            var caminhosPorTipo = new Dictionary<TipoXml, string>
            {
                { TipoXml.Enviadas, config.CaminhoDosArquivosXmlEnviados },
                { TipoXml.Enviadas2, config.CaminhoDosArquivosXmlEnviados2 },
                { TipoXml.Canceladas, config.CaminhoDosArquivosXmlCancelados },
                { TipoXml.Nfe, config.CaminhosDosArquivosXmlNFE }
            };

            // Mapeia tipos para métodos de busca
            var buscadores = new Dictionary<TipoXml, Func<string, string[]>>
            {
                { TipoXml.Enviadas, BuscarXmlsEnviadas },
                { TipoXml.Enviadas2, BuscarXmlsEnviadas2 },
                { TipoXml.Canceladas, BuscarXmlsCanceladas },
                { TipoXml.Nfe, BuscarXmlsNfe }
            };

            // Obtém o nome do mês anterior uma única vez
            var nomePastaMesAnterior = ObterNomeMesAnterior();
            EventLog.WriteEntry("XmlTransferService", $"Processando XMLs do mês: {nomePastaMesAnterior}", EventLogEntryType.Information);

            // Acumula Enviadas e Enviadas2 para envio conjunto
            var todosArquivosEnviados = new List<string>();

            // Enum.GetValues returns members in value order: Enviadas, Enviadas2, Canceladas, Nfe.
            // The merged Enviadas upload therefore happens after Canceladas and Nfe.
            foreach (TipoXml tipo in Enum.GetValues(typeof(TipoXml)))
            {
                // Both dictionaries must contain every TipoXml member; otherwise this indexer
                // throws KeyNotFoundException and aborts the whole transfer.
                var caminhoXml = caminhosPorTipo[tipo];

                // Directory.Exists also returns false for a null path, so a config property left
                // out of the JSON only skips that type.
                if (!Directory.Exists(caminhoXml))
                {
                    EventLog.WriteEntry("XmlTransferService", $"Pasta não encontrada: {caminhoXml}", EventLogEntryType.Warning);
                    continue;
                }

                // Busca os XMLs válidos
                var xmlsEncontrados = buscadores[tipo](caminhoXml);

                // An empty result skips the type: no zip is built and no server folders are
                // created.
                if (xmlsEncontrados.Length == 0)
                {
                    EventLog.WriteEntry("XmlTransferService", $"Nenhum arquivo válido encontrado em {tipo}", EventLogEntryType.Information);
                    continue;
                }

                EventLog.WriteEntry("XmlTransferService", $"Encontrados {xmlsEncontrados.Length} arquivos válidos em {tipo}", EventLogEntryType.Information);

                // Se for Enviadas ou Enviadas2, acumula os arquivos
                if (tipo == TipoXml.Enviadas || tipo == TipoXml.Enviadas2)
                {
                    // Example: 40 files in Enviadas and 15 in Enviadas2 give one zip of 55
                    // entries, uploaded under the Enviadas folder.
                    todosArquivosEnviados.AddRange(xmlsEncontrados);
                    continue; // Não processa ainda, vai processar junto depois
                }

                // Para outros tipos (Canceladas, Nfe), processa normalmente
                ProcessarEnvio(tipo.ToString(), xmlsEncontrados, nomePastaMesAnterior, config);
            }

            // Processa Enviadas e Enviadas2 juntos se houver arquivos
            if (todosArquivosEnviados.Count > 0)
            {
                EventLog.WriteEntry("XmlTransferService", $"Processando {todosArquivosEnviados.Count} arquivos enviados (Enviadas + Enviadas2)", EventLogEntryType.Information);
                // Runs after the loop so both folders contribute; duplicate file names across them
                // are renamed inside the zip.
                ProcessarEnvio("Enviadas", todosArquivosEnviados.ToArray(), nomePastaMesAnterior, config);
            }

            EventLog.WriteEntry("XmlTransferService", "Transferência de XMLs concluída com sucesso", EventLogEntryType.Information);
        }
        catch (Exception ex)
        {
            EventLog.WriteEntry("XmlTransferService", $"Erro durante a transferência: {ex.Message}", EventLogEntryType.Error);
            throw;
        }
    }

    /// <summary>
    /// Método unificado para processar o envio de XMLs para o servidor
    /// </summary>
    private void ProcessarEnvio(string nomePasta, string[] arquivos, string nomePastaMesAnterior, Config config)
    {
        // Zips the files into the temp folder, creates the server folders parent first (client,
        // then month, then type), uploads, then deletes the zip. Example: nomePasta Canceladas and
        // NumeroDoCaixa 3 give a local Canceladas_xmls_{yyyy-MM}.zip uploaded as
        // CAIXA_3_Canceladas_xmls_{yyyy-MM}.zip. If a step throws, the exception propagates and
        // the delete is not reached. CriarArquivoZip removes any leftover zip of that name on the
        // next run.
        EventLog.WriteEntry("XmlTransferService", $"Iniciando processamento para {nomePasta} - {arquivos.Length} arquivos", EventLogEntryType.Information);

        // Cria o arquivo ZIP com nome baseado na pasta
        var zipPath = Path.Combine(Path.GetTempPath(), $"{nomePasta}_xmls_{nomePastaMesAnterior}.zip");

        // Cria o ZIP
        CriarArquivoZip(arquivos, zipPath);

        // Cria a estrutura de pastas no servidor
        EventLog.WriteEntry("XmlTransferService", "Criando pasta do cliente no servidor", EventLogEntryType.Information);
        // Each folder request treats an already existing folder as success, so repeat runs for the
        // same month do not fail here.
        CriarPastaDoClienteNoServidor(config);

        EventLog.WriteEntry("XmlTransferService", $"Criando pasta do mês ({nomePastaMesAnterior}) no servidor", EventLogEntryType.Information);
        CriarPastaDosArquivosDoMes(config, nomePastaMesAnterior);

        EventLog.WriteEntry("XmlTransferService", $"Criando pasta do tipo ({nomePasta}) no servidor", EventLogEntryType.Information);
        CriarPastaTipoNoServidor(config, nomePastaMesAnterior, nomePasta);

        // Envia o arquivo ZIP para o servidor na pasta específica
        EventLog.WriteEntry("XmlTransferService", $"Enviando arquivo ZIP para o servidor: {Path.GetFileName(zipPath)}", EventLogEntryType.Information);
        EnviarArquivoParaServidor(zipPath, Path.Combine(nomePastaMesAnterior, nomePasta), config);

        // Remove o arquivo ZIP temporário
        File.Delete(zipPath);

        EventLog.WriteEntry("XmlTransferService", $"{nomePasta}: transferência concluída com sucesso!", EventLogEntryType.Information);
    }

    /// <summary>
    /// Reads the config from a fixed path. System.Text.Json matches property names case-sensitively
    /// by default, so JSON keys must match Config's property names exactly or those properties stay
    /// null.
    /// </summary>
    public Config CarregarConfiguracao()
    {
        try
        {
            string caminhoJson = @"C:\ExtractorXml\config.json";

            if (!File.Exists(caminhoJson))
            {
                throw new FileNotFoundException($"Arquivo de configuração não encontrado: {caminhoJson}");
            }

            string json = File.ReadAllText(caminhoJson);
            var config = JsonSerializer.Deserialize<Config>(json);

            if (config == null)
            {
                throw new Exception("Erro ao deserializar o arquivo de configuração.");
            }

            EventLog.WriteEntry("XmlTransferService", "Configuração carregada com sucesso", EventLogEntryType.Information);
            return config;
        }
        catch (Exception ex)
        {
            EventLog.WriteEntry("XmlTransferService", $"Erro ao carregar configuração: {ex.Message}", EventLogEntryType.Error);
            throw;
        }
    }

    /// <summary>
    /// AddMonths(-1) rolls the year back in January, so month 1 becomes month 12 of the previous
    /// year. It also clamps the day, so day 31 becomes day 30 when the previous month has 30 days.
    /// The invariant culture keeps the digits the same on every machine.
    /// </summary>
    private string ObterNomeMesAnterior()
    {
        var mesAnterior = DateTime.Now.AddMonths(-1);
        return mesAnterior.ToString("yyyy-MM", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// ZipFile.Open in Create mode throws if the file exists, hence the delete first. Entries are
    /// stored flat, by file name only.
    /// </summary>
    private void CriarArquivoZip(string[] xmlFiles, string zipPath)
    {
        // Remove o arquivo se já existir
        if (File.Exists(zipPath))
        {
            File.Delete(zipPath);
        }

        using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
        {
            // Arquivos de pastas diferentes podem ter o mesmo nome: os repetidos ganham _2, _3...
            var nomesUsados = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in xmlFiles)
            {
                var fileName = Path.GetFileName(file);
                // Names compare case-insensitively. Example: three files from different folders
                // named x.xml, x.xml and X.xml. The first keeps x.xml. The second clashes on x.xml
                // and becomes x_2.xml. The third clashes on x.xml and then on X_2.xml, and becomes
                // X_3.xml.
                for (var i = 2; !nomesUsados.Add(fileName); i++)
                {
                    fileName = $"{Path.GetFileNameWithoutExtension(file)}_{i}{Path.GetExtension(file)}";
                }
                archive.CreateEntryFromFile(file, fileName);
            }
        }

        var fileInfo = new FileInfo(zipPath);
        // Integer division: 1500 bytes logs as 1 KB, and anything under 1024 bytes logs as 0 KB.
        EventLog.WriteEntry("XmlTransferService", $"Arquivo ZIP criado: {zipPath} ({fileInfo.Length / 1024} KB, {xmlFiles.Length} arquivos)", EventLogEntryType.Information);
    }

    /// <summary>
    /// Issues one FTP MKD for /xmls/{client} in active mode (UsePassive false), on a fresh
    /// connection each time (KeepAlive false).
    /// </summary>
    private void CriarPastaDoClienteNoServidor(Config config)
    {
        try
        {
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{SERVER_IP}{SERVER_BASE_PATH}/{config.NomeDoCliente}");
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            request.UsePassive = false;
            request.UseBinary = true;
            request.KeepAlive = false;

            using (var response = (FtpWebResponse)request.GetResponse())
            {
                EventLog.WriteEntry("XmlTransferService", $"Pasta do cliente criada: {config.NomeDoCliente}", EventLogEntryType.Information);
            }
        }
        catch (WebException ex)
        {
            // ex.Response is null when no FTP reply was received, for example on a connection
            // failure, and that case falls to the rethrow branch.
            var response = (FtpWebResponse?)ex.Response;
            // Status 550 (ActionNotTakenFileUnavailable) is taken to mean the folder already
            // exists and is logged as such. Any other error is logged and rethrown, which aborts
            // this upload.
            if (response?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                EventLog.WriteEntry("XmlTransferService", $"Pasta do cliente já existe: {config.NomeDoCliente}", EventLogEntryType.Information);
            }
            else
            {
                EventLog.WriteEntry("XmlTransferService", $"Erro ao criar pasta do cliente: {ex.Message}", EventLogEntryType.Error);
                throw;
            }
        }
    }

    /// <summary>
    /// Same pattern one level deeper: /xmls/{client}/{nomePasta}, where nomePasta is the yyyy-MM
    /// month name. It is called after the client folder request.
    /// </summary>
    private void CriarPastaDosArquivosDoMes(Config config, string nomePasta)
    {
        try
        {
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{SERVER_IP}{SERVER_BASE_PATH}/{config.NomeDoCliente}/{nomePasta}");
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            request.UsePassive = false;
            request.UseBinary = true;
            request.KeepAlive = false;

            using (var response = (FtpWebResponse)request.GetResponse())
            {
                EventLog.WriteEntry("XmlTransferService", $"Pasta do mês criada: {nomePasta}", EventLogEntryType.Information);
            }
        }
        catch (WebException ex)
        {
            var response = (FtpWebResponse?)ex.Response;
            // Same 550-as-existing rule as the client folder.
            if (response?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                EventLog.WriteEntry("XmlTransferService", $"Pasta do mês já existe: {nomePasta}", EventLogEntryType.Information);
            }
            else
            {
                EventLog.WriteEntry("XmlTransferService", $"Erro ao criar pasta do mês: {ex.Message}", EventLogEntryType.Error);
                throw;
            }
        }
    }

    /// <summary>
    /// Creates /xmls/{client}/{month}/{type}. It is called after the month folder request and uses
    /// the same 550-as-existing handling.
    /// </summary>
    private void CriarPastaTipoNoServidor(Config config, string nomePastaMesAnterior, string nomePasta)
    {
        try
        {
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{SERVER_IP}{SERVER_BASE_PATH}/{config.NomeDoCliente}/{nomePastaMesAnterior}/{nomePasta}");
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
            request.UsePassive = false;
            request.UseBinary = true;
            request.KeepAlive = false;

            using (var response = (FtpWebResponse)request.GetResponse())
            {
                EventLog.WriteEntry("XmlTransferService", $"Pasta do tipo criada: {nomePasta}", EventLogEntryType.Information);
            }
        }
        catch (WebException ex)
        {
            var response = (FtpWebResponse?)ex.Response;
            if (response?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                EventLog.WriteEntry("XmlTransferService", $"Pasta do tipo já existe: {nomePasta}", EventLogEntryType.Information);
            }
            else
            {
                EventLog.WriteEntry("XmlTransferService", $"Erro ao criar pasta do tipo: {ex.Message}", EventLogEntryType.Error);
                throw;
            }
        }
    }

    /// <summary>
    /// Uploads in passive mode, unlike the folder requests. The whole zip is read into memory, its
    /// length is set as ContentLength and it is written to the request stream; the upload completes
    /// when GetResponse returns. Errors are not caught here, so they reach
    /// TransferirXmlsParaServidor.
    /// </summary>
    private void EnviarArquivoParaServidor(string localFilePath, string nomePasta, Config config)
    {
        var fileName = Path.GetFileName(localFilePath);
        // The remote name is prefixed with CAIXA_{NumeroDoCaixa}_, so cash registers of one client
        // with different numbers can upload to the same folder without overwriting each other.
        var request = (FtpWebRequest)WebRequest.Create($"ftp://{SERVER_IP}{SERVER_BASE_PATH}/{config.NomeDoCliente}/{nomePasta}/CAIXA_{config.NumeroDoCaixa}_{fileName}");
        request.Method = WebRequestMethods.Ftp.UploadFile;
        request.Credentials = new NetworkCredential(FTP_USERNAME, FTP_PASSWORD);
        request.UsePassive = true;
        request.UseBinary = true;
        request.KeepAlive = false;

        var fileContents = File.ReadAllBytes(localFilePath);
        request.ContentLength = fileContents.Length;

        using (var requestStream = request.GetRequestStream())
        {
            requestStream.Write(fileContents, 0, fileContents.Length);
        }

        using (var response = (FtpWebResponse)request.GetResponse())
        {
            EventLog.WriteEntry("XmlTransferService", $"Upload concluído: {response.StatusDescription}", EventLogEntryType.Information);
            EventLog.WriteEntry("XmlTransferService", $"Arquivo enviado: CAIXA_{config.NumeroDoCaixa}_{fileName}", EventLogEntryType.Information);
            EventLog.WriteEntry("XmlTransferService", $"Tamanho do arquivo: {fileContents.Length / 1024} KB", EventLogEntryType.Information);
        }
    }

    // ========================================
    // MÉTODOS DE BUSCA SEPARADOS POR TIPO
    // ========================================

    public string[] BuscarXmlsValidasDoMesPassado(string caminhoXml)
    {
        // Scans only the top folder for *.xml and keeps files whose local LastWriteTime falls in
        // the previous calendar month and whose first cStat is 100. A file that cannot be read is
        // dropped silently. A failure to list the folder is logged and rethrown.
        try
        {
            EventLog.WriteEntry("XmlTransferService", $"Buscando XMLs válidas em: {caminhoXml}", EventLogEntryType.Information);

            // Pega o mês passado - APENAS VALIDADAS, NÃO CANCELADAS
            var mesPassado = DateTime.Now.AddMonths(-1);

            // TopDirectoryOnly: subfolders are ignored here, unlike in the cancellation search.
            var todosOsArquivos = Directory.GetFiles(caminhoXml, "*.xml", SearchOption.TopDirectoryOnly);

            EventLog.WriteEntry("XmlTransferService", $"Encontrados {todosOsArquivos.Length} arquivos XML total", EventLogEntryType.Information);

            var xmlsValidasMesPassado = todosOsArquivos.Where(arquivo =>
            {
                try
                {
                    // The date check runs first, so only files from the right month are parsed as
                    // XML. Comparing both year and month avoids matching the same month of another
                    // year.
                    var fileInfo = new FileInfo(arquivo);

                    // Primeiro filtro: deve ser do mês passado
                    if (fileInfo.LastWriteTime.Year != mesPassado.Year ||
                        fileInfo.LastWriteTime.Month != mesPassado.Month)
                    {
                        return false;
                    }

                    // Segundo filtro: deve ser VALID (não cancelado)
                    return VerificarSeXmlEstaValidada(arquivo);
                }
                catch
                {
                    return false;
                }
            }).ToArray();

            EventLog.WriteEntry("XmlTransferService", $"XMLs válidas do mês passado encontradas: {xmlsValidasMesPassado.Length}", EventLogEntryType.Information);

            return xmlsValidasMesPassado;
        }
        catch (Exception ex)
        {
            EventLog.WriteEntry("XmlTransferService", $"Erro ao buscar XMLs válidas do mês passado: {ex.Message}", EventLogEntryType.Error);
            throw;
        }
    }

    public string[] BuscarEventosXmlCanceladosDoMesPassado(string caminhoXml)
    {
        // Works like the validated search but recurses into subfolders and keeps previous-month
        // files that are cancellation events with status 135.
        try
        {
            EventLog.WriteEntry("XmlTransferService", $"Buscando eventos XML cancelados em: {caminhoXml}", EventLogEntryType.Information);

            // Pega o mês passado - APENAS CANCELADOS
            var mesPassado = DateTime.Now.AddMonths(-1);

            // AllDirectories includes every nested folder below caminhoXml.
            var todosOsArquivos = Directory.GetFiles(caminhoXml, "*.xml", SearchOption.AllDirectories);

            EventLog.WriteEntry("XmlTransferService", $"Encontrados {todosOsArquivos.Length} arquivos XML total (incluindo subpastas)", EventLogEntryType.Information);

            var xmlsCanceladosMesPassado = todosOsArquivos.Where(arquivo =>
            {
                try
                {
                    var fileInfo = new FileInfo(arquivo);

                    // Primeiro filtro: deve ser do mês passado                    
                    if (fileInfo.LastWriteTime.Year != mesPassado.Year ||
                        fileInfo.LastWriteTime.Month != mesPassado.Month)
                    {
                        return false;
                    }

                    // Segundo filtro: deve ser cancelamento e processado
                    return VerificarSeEventoEstaCancelado(arquivo);
                }
                catch
                {
                    return false;
                }
            }).ToArray();

            EventLog.WriteEntry("XmlTransferService", $"Eventos cancelados do mês passado encontrados: {xmlsCanceladosMesPassado.Length}", EventLogEntryType.Information);

            return xmlsCanceladosMesPassado;
        }
        catch (Exception ex)
        {
            EventLog.WriteEntry("XmlTransferService", $"Erro ao buscar eventos XML cancelados do mês passado: {ex.Message}", EventLogEntryType.Error);
            throw;
        }
    }

    /// <summary>
    /// Loads the whole document and takes the first cStat at any depth, in document order, within
    /// the namespace below. A missing element or a parse error yields false.
    /// </summary>
    private bool VerificarSeXmlEstaValidada(string caminhoArquivo)
    {
        try
        {
            var xml = XDocument.Load(caminhoArquivo);
            // Elements outside this namespace, or without one, are not matched by the lookups.
            var ns = (XNamespace)"http://www.portalfiscal.inf.br/nfe";

            var statusElement = xml.Descendants(ns + "cStat").FirstOrDefault();
            if (statusElement != null)
            {
                return statusElement.Value == "100"; // 100 = Autorizada/Valida
            }

            return false;
        }
        catch
        {
            return false;
        }
    }

    private bool VerificarSeEventoEstaCancelado(string caminhoArquivo)
    {
        try
        {
            var xml = XDocument.Load(caminhoArquivo);
            var ns = (XNamespace)"http://www.portalfiscal.inf.br/nfe";

            // O infEvento da resposta (retEvento) é o que traz o cStat; o do pedido (evento) não tem
            var infEvento = xml.Descendants(ns + "infEvento").FirstOrDefault(e => e.Element(ns + "cStat") != null);
            if (infEvento != null)
            {
                // Element looks only at direct children of infEvento, so tpEvento and cStat must
                // sit directly inside it.
                var tpEvento = infEvento.Element(ns + "tpEvento");
                var cStat = infEvento.Element(ns + "cStat");

                // 110111 = Cancelamento, 135 = Evento registrado e vinculado
                if (tpEvento != null && cStat != null)
                {
                    // Both values are compared as exact strings, so surrounding whitespace in the
                    // text would fail the match.
                    return tpEvento.Value == "110111" && cStat.Value == "135";
                }
            }

            return false;
        }
        catch
        {
            return false;
        }
    }

    // Métodos wrapper para compatibilidade com o dicionário
    private string[] BuscarXmlsEnviadas(string caminho) => BuscarXmlsValidasDoMesPassado(caminho);
    /// <summary>
    /// Enviadas, Enviadas2 and Nfe all use the validated search; only Canceladas uses the event
    /// search. Each wrapper has the Func&lt;string, string[]&gt; shape the buscadores dictionary
    /// needs.
    /// </summary>
    private string[] BuscarXmlsEnviadas2(string caminho) => BuscarXmlsValidasDoMesPassado(caminho);
    private string[] BuscarXmlsCanceladas(string caminho) => BuscarEventosXmlCanceladosDoMesPassado(caminho);
    private string[] BuscarXmlsNfe(string caminho) => BuscarXmlsValidasDoMesPassado(caminho);
}
