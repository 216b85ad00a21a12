// Namespaces that 005's files name in using lines but that hold no type.
namespace Taldavex.Contexts
{
}

namespace Taldavex.Networking
{
}
