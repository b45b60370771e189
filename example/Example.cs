// Does a Delphi client's part: Example HOST:PORT SERVICE USER COMPANY ROW...
using KNmSrottBD;
using Midas;
using System;
using System.Linq;
using System.Text;

class Example
{
    /// <summary>
    /// Byte-array packets are read as UTF-8 text, and anything else goes through Convert.ToString,
    /// so a null packet prints as an empty string.
    /// </summary>
    static string Text(object packet)
    {
        return packet is byte[] ? Encoding.UTF8.GetString((byte[])packet) : Convert.ToString(packet);
    }

    /// <summary>
    /// Needs at least five arguments: args[3] is read as the company and rows[0] is read further
    /// down.
    /// </summary>
    static void Main(string[] args)
    {
        var srott = new KNmSrott();
        // Both variables refer to the same object, so the login and company set through kactus
        // also cover the calls made through appServer.
        IKNmSrott kactus = srott;
        IAppServer appServer = srott;
        string[] rows = args.Skip(4).ToArray();
        object dataOut, owner = null;
        string error;

        kactus.Set_Appserver(args[0], args[1]);
        // A result of 1 means the login failed, and error then holds the server's message.
        if (kactus.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
        {
            Console.WriteLine(error);
            return;
        }
        Console.WriteLine("ProgramLogin: " + Text(((object[])dataOut)[0]));
        kactus.AsignaEmpresa(new object[] { args[3] });

        int errorCount, recsOut;
        // The rows are joined with newlines and sent as one UTF-8 byte packet, which is the delta.
        appServer.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes(string.Join("\n", rows)), 0, out errorCount, ref owner);
        Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");
        object parameters = DBNull.Value;
        // Rows come back newline-separated, and the newlines are replaced so the output stays on
        // one line.
        Console.WriteLine("AS_GetRecords: " + Text(appServer.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref owner)).Replace("\n", " | ") + " (" + recsOut + ")");
        Console.WriteLine("AS_RowRequest: " + Text(appServer.AS_RowRequest("Clientes", rows[0], 0, ref owner)));
        Console.WriteLine("AS_GetParams: " + Text(appServer.AS_GetParams("Clientes", ref owner)));
        Console.WriteLine("AS_GetProviderNames: " + Text(appServer.AS_GetProviderNames()).Replace("\n", " | "));
        Console.WriteLine("AS_DataRequest: " + Text(appServer.AS_DataRequest("Clientes", rows.ToArray<object>())));
        // Params comes back holding the number of rows that AS_Execute removed, so it is cleared
        // before the call.
        parameters = null;
        appServer.AS_Execute("Clientes", rows[0], ref parameters, ref owner);
        Console.WriteLine("AS_Execute: " + parameters + " removed");

        int result = kactus.EjecutarSQL(new object[] { "SELECT * FROM Clientes" }, out dataOut, out error);
        Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(" | ", (object[])dataOut) + error);
        result = kactus.Generic(rows.ToArray<object>(), out dataOut);
        Console.WriteLine("Generic: " + result + " " + string.Join(",", (object[])dataOut));
        Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
        // The user from args[2] is passed as pStCodUsua.
        kactus.BuscarPathProgramaArreglo(new object[] { "nomina" }, "/c", "A", args[2], out dataOut);
        Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join(",", (object[])dataOut));
        kactus.ActualizarSalidas("nomina");
        Console.WriteLine("ActualizarSalidas: nomina");
        Console.WriteLine("GenerarRMT: " + kactus.GenerarRMT(rows.ToArray<object>()));
        // Dispose closes the channel, and any later call throws.
        srott.Dispose();
    }
}
