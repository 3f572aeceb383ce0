// Namespaces that the files import and that hold nothing of their own.
namespace Zenvitor.Resources { }
namespace Zenvitor.WatermarkRemover.Config { }
namespace Zenvitor.WatermarkRemover.Helper { }
namespace Zenvitor.WatermarkRemover.Lang { }
namespace Zenvitor.WatermarkRemover.Bussiness { }
namespace Zenvitor.CommUtilities.Controls { }
namespace Zenvitor.WinApi { }
