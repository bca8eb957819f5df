// Stand-in for Unity UI Extensions: src/ only names its namespace.
namespace UnityEngine.UI.Extensions
{
}
