using System.Diagnostics;

namespace RunAsAdmin
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
                return;

            ProcessStartInfo i = new ProcessStartInfo();
            i.FileName = args[0];

            // Arguments are joined with a trailing space and no quoting, so arguments containing
            // spaces split apart.
            for (int n=1; n<args.Length; n++)
                i.Arguments += args[n] + " ";
        
            // Verb "runas" only takes effect through the shell, so UseShellExecute must stay true
            // for the elevation prompt.
            i.UseShellExecute = true;
            i.Verb = "runas";

            System.Diagnostics.Process.Start(i);
        }
    }
}
