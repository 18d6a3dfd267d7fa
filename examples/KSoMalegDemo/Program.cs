// Does what a Kactus desktop client does with KSoMaleg:
// dotnet run --project examples/KSoMalegDemo -- HOST PORT USER COMPANY STATEMENT
using System;
using KSoMalegBD;

class Program
{
    static int Main(string[] args)
    {
        using (var ksomaleg = new KSoMaleg())
        {
            // args[0] is the host and args[1] the port; no count check is made, so fewer than five
            // arguments throws IndexOutOfRangeException.
            ksomaleg.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // Login comes first: a nonzero result ends the run with exit code 1 before any other
            // call is made.
            if (ksomaleg.ProgramLogin(new object[] { args[2] }, out dataOut, out error) != 0)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])dataOut));

            ksomaleg.AsignaEmpresa(new object[] { args[3] });
            Console.WriteLine("AsignaEmpresa: " + args[3]);

            Console.WriteLine("BuscarFechaServidor: " + ksomaleg.BuscarFechaServidor());

            int ret = ksomaleg.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
            // A zero result prints dataOut; any other prints the server's error text instead, and
            // the exit code stays 0 either way.
            Console.WriteLine("EjecutarSQL: " + ret + " " + (ret == 0 ? string.Join(", ", (object[])dataOut) : error));
        }
        return 0;
    }
}
