// Stand-in for the ThoughtWorks.QRCode library: the other namespaces of the library, which the cashier
// program imports but takes nothing from. Each holds one empty marker so that the namespace exists.
namespace ThoughtWorks.QRCode.Codec.Data { internal static class NamespaceMarker { } }

namespace ThoughtWorks.QRCode.Codec.Util { internal static class NamespaceMarker { } }

namespace ThoughtWorks.QRCode.Codec.Reader { internal static class NamespaceMarker { } }

namespace ThoughtWorks.QRCode.ExceptionHandle { internal static class NamespaceMarker { } }

namespace ThoughtWorks.QRCode.ErrorCorrect { internal static class NamespaceMarker { } }
