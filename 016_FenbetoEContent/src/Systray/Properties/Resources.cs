using System.Drawing;

namespace Fenbeto.EContent.Systray.Properties
{
    internal class Resources
    {
        /// <summary>
        /// Miniatura dos formatos sem visualização (a arte não está no repositório: imagem em branco).
        /// </summary>
        internal static Bitmap NotSupportedFormat => new Bitmap(120, 160);
    }
}
