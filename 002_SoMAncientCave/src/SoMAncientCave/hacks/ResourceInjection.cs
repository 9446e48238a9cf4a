/*
 * Overwrites ROM bytes with embedded resources: each dictionary entry names a resource under
 * SoMAncientCave.Resources, whose bytes are written into the ROM starting at the entry's key
 * address.
 */
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace SoMAncientCave.hacks
{
    public class ResourceInjection
    {
        public ResourceInjection()
        {
        }

        public void process(byte[] rom, Dictionary<int, string> resources)
        {
            foreach (int address in resources.Keys)
            {
                string filename = resources[address];
                Assembly assembly = Assembly.GetExecutingAssembly();
                Stream stream = assembly.GetManifestResourceStream("SoMAncientCave.Resources." + filename);
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);
                stream.Close();

                for (int i = 0; i < data.Length; i++)
                {
                    // Bytes land consecutively from the key address, so a 3-byte resource at 0x100
                    // fills 0x100 through 0x102.
                    rom[address+i] = data[i];
                }
            }
        }
    }
}
