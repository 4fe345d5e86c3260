/*
 * Settings deserialized from the JSON config: client name, cash-register number and the four local
 * folders scanned for XML files.
 */
namespace ExtratorXml.Entities
{
    public class Config
    {
        public string NomeDoCliente { get; set; }
        public string NumeroDoCaixa { get; set; }
        public string CaminhoDosArquivosXmlEnviados { get; set; }
        public string CaminhoDosArquivosXmlCancelados { get; set; }
        public string CaminhoDosArquivosXmlEnviados2 { get; set; }
        public string CaminhosDosArquivosXmlNFE { get; set; }
    }
}
