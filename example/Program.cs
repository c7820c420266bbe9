/*
 * Logs in to the application server named by the host and port arguments with the user and
 * password arguments, prints the code and error text, and on code 0 also prints the server's date.
 */
using KNmTucacBD;
using System;

namespace Example
{
    /// <summary>
    /// Does the COM host's part: Example.exe host port user password.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var lServidor = new KNmTucac();
            lServidor.Set_Appserver(args[0], args[1]);
            int lCodigo = lServidor.ProgramLogin(new object[] { args[2], args[3] }, out _, out string lStError);
            Console.WriteLine($"ProgramLogin: {lCodigo} {lStError}");
            if (lCodigo == 0)
                Console.WriteLine($"BuscarFechaServidor: {lServidor.BuscarFechaServidor()}");
            lServidor.Dispose();
        }
    }
}
