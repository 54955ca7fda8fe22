/*
 * Contract for running a command in a folder and returning its standard output lines.
 */
namespace Com0Com.CSharp
{
    public interface ICmdRunner
    {
        string[] RunCommandGetStdOut(string workingDir, string command, string args);
    }
}
