// Stands in for the License class of each Aspose product (Words, Cells, Slides, Pdf, Imaging, BarCode) that
// AsposeLicense.SetLicense calls. There is no licence here and none is made: every SetLicense refuses.
using System;
using System.IO;

namespace Aspose
{
    internal static class Licensing
    {
        internal static void Refuse(string product) =>
            throw new InvalidOperationException("Aspose." + product + ": no licence is installed; the licence is refused.");
    }
}

namespace Aspose.Words { public class License { public void SetLicense(Stream stream) => Licensing.Refuse("Words"); } }
namespace Aspose.Cells { public class License { public void SetLicense(Stream stream) => Licensing.Refuse("Cells"); } }
namespace Aspose.Slides { public class License { public void SetLicense(Stream stream) => Licensing.Refuse("Slides"); } }
namespace Aspose.Pdf { public class License { public void SetLicense(Stream stream) => Licensing.Refuse("Pdf"); } }
namespace Aspose.Imaging { public class License { public void SetLicense(Stream stream) => Licensing.Refuse("Imaging"); } }
namespace Aspose.BarCode { public class License { public void SetLicense(Stream stream) => Licensing.Refuse("BarCode"); } }
