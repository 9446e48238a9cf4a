namespace SoMAncientCave.hacks
{
    public class WhipFix
    {
        public WhipFix() { }

        /// <summary>
        /// Each write replaces one byte at a fixed offset, so it relies on the image having the
        /// expected layout.
        /// </summary>
        public void process(byte[] rom)
        {
            //fix crashing and text not showing when selecting whip from dublish's dogshop upgrade item
            rom[0x586A] = 0x1D;
            //fix issue where timed battle (with layout type = 30) will not actually enable the downgrading, and r4o battles will prevent downgrading too
            rom[0x14D8C7] = 0x4C;
        }
    }
}
