/*
 * Holds a process-wide service name that any caller may set and read.
 */
namespace Raltador.SOA.Bridge
{
    public static class Global
    {
        public static string ServiceName { get; set; }
    }
}
