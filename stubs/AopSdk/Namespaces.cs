// Stand-in for the Alipay open-platform .NET SDK: namespaces that the cashier program imports but takes
// nothing from (Aop.Api.Domain, Aop.Api.Util, AopSdk, Alipay.AopSdk). Each holds one empty marker so that
// the namespace exists.
namespace Aop.Api.Domain { internal static class NamespaceMarker { } }

namespace Aop.Api.Util { internal static class NamespaceMarker { } }

namespace AopSdk { internal static class NamespaceMarker { } }

namespace Alipay.AopSdk { internal static class NamespaceMarker { } }
