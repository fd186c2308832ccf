// XBoxController names this namespace in a using; it holds no types, and a namespace without
// types only exists within the assembly that declares it.
namespace Nacktmull.Core.Input.Arguments
{
}
