// PLACEHOLDER owned by helper A: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace LogLib
{
    public enum SUB_LOG_TYPE { }
    public class Log_Const { }
    public enum LOG_CATEGORY { }
    public class LogManager { }
}
