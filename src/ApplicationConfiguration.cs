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
#if NET
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}
