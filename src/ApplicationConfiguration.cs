using System.Windows.Forms;

namespace ExtratorXml;

internal static class ApplicationConfiguration
{
    /// <summary>
    /// Inicializa as configurações globais da aplicação.
    /// </summary>
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
    }
}
