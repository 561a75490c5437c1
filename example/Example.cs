/*
 * Connects a KBiDhila client to the application server named on the command line and logs in. If
 * login answers 0, it stores a four-byte packet under provider "ejemplo", reads it back and prints
 * it, then prints the provider names and the server's date. A COMException is printed.
 */
using System;
using System.Runtime.InteropServices;
using KBiDhilaBD;

namespace Example
{
    /// <summary>
    /// Does a COM client's part: Example.exe SERVER:PORT SERVICE USER PASSWORD
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KBiDhila kb = new KBiDhila();
            try
            {
                kb.Set_Appserver(args[0], args[1]);
                object outData;
                string error;
                // User and password go in as one two-item array; a result other than 0 skips every
                // later call.
                int result = kb.ProgramLogin(new object[] { args[2], args[3] }, out outData, out error);
                Console.WriteLine("ProgramLogin: " + result + " " + error);
                if (result == 0)
                {
                    byte[] packet = { 1, 2, 3, 4 };
                    object owner = null;
                    object prms = DBNull.Value;
                    int errors, recs;
                    kb.AS_ApplyUpdates("ejemplo", packet, -1, out errors, ref owner);
                    Console.WriteLine("AS_ApplyUpdates: " + errors + " errores");
                    byte[] back = (byte[])kb.AS_GetRecords("ejemplo", -1, out recs, 0, "", ref prms, ref owner);
                    Console.WriteLine("AS_GetRecords: " + BitConverter.ToString(back));
                    Console.WriteLine("AS_GetProviderNames: " + kb.AS_GetProviderNames());
                    Console.WriteLine("BuscarFechaServidor: " + kb.BuscarFechaServidor());
                }
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                // In finally, so the client is also disposed after a COMException.
                kb.Dispose();
            }
        }
    }
}
