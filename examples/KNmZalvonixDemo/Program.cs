// Does what a Delphi client of the Kactus application server does through KNmZalvonix: KNmZalvonixDemo HOST PORT USER PASSWORD
using System;
using System.Text;
using KNmZalvonixBD;

namespace KNmZalvonixDemo
{
    class Program
    {
        static void Main(string[] args)
        {
            // The using block disposes the KNmZalvonix object on every way out of Main, including
            // the early return after a failed login.
            using (KNmZalvonix server = new KNmZalvonix())
            {
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // The login data goes as a two-element array, user then password; the demo takes a
                // result of 0 as success and otherwise prints the reason left in error.
                int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + result + " " + (result == 0 ? ((object[])dataOut)[0] : error));
                // The remaining calls all run in the logged-in session, so the demo stops here
                // when login fails.
                if (result != 0)
                    return;

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                server.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("AsignaEmpresa: 01");
                result = server.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM BI_EMPLE" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + String.Join(" | ", (object[])dataOut));

                object ownerData = null;
                int errorCount;
                object reply = server.AS_ApplyUpdates("dspEmpleados", Encoding.UTF8.GetBytes("1001;Ana Pérez"), -1, out errorCount, ref ownerData);
                // A DBNull reply is printed as the word DBNull.
                Console.WriteLine("AS_ApplyUpdates: " + (reply is DBNull ? "DBNull" : reply) + ", ErrorCount " + errorCount);

                object parametros = DBNull.Value;
                int recsOut;
                // Count -1, Options 0 and a null CommandText; parametros and ownerData go by ref,
                // so the call may replace them.
                object paquete = server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parametros, ref ownerData);
                // The package is cast to byte[] and decoded as UTF-8, matching how the delta was
                // encoded above.
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])paquete));
            }
        }
    }
}
