using System.Drawing;

namespace Fenbeto.EContent.Integration.Properties
{
    internal class Resources
    {
        /// <summary>
        /// Logo desenhada no canto das telas (a arte não está no repositório: imagem em branco).
        /// </summary>
        internal static Bitmap Logo_fenbeto => new Bitmap(120, 40);
    }
}
