// PLACEHOLDER owned by helper E: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace DllDataMan
{
    public class ObjConverter { }
}
