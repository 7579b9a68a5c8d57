/*
 * Hands out GUIDs that are unique per instance but share their first four groups. The first call
 * takes a fresh random GUID, storing its first three groups as numbers and its fourth as text.
 * Each later call rebuilds a GUID from those stored parts plus random bytes in the last group. It
 * retries until the result is absent from the list of GUIDs already returned.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
namespace EDEKDLL
{
    class SimilarGuidGenerator
    {
        /// <summary>
        /// Every GUID this instance has returned, used to reject repeats.
        /// </summary>
        private List<Guid> generatedGuidList = new List<Guid>();
        private int p4bGuid;
        private short p2b1Guid;
        private short p2b2Guid;
        /// <summary>
        /// Kept as the four hex digits from the string form, so it can be copied straight into
        /// later GUID strings.
        /// </summary>
        private string p2b3Guid;
        public int P4bGuid
        {
            get
            {
                return p4bGuid;
            }
        }
        public short P2b1Guid
        {
            get
            {
                return p2b1Guid;
            }
        }
        public short P2b2Guid
        {
            get
            {
                return p2b2Guid;
            }
        }
        public short P2b3Guid
        {
            get
            {
                return Convert.ToInt16(p2b3Guid, 16);
            }
        }
        public Guid NewGuid()
        {
            Guid newguid;
            // All three stored fields are zero until the first call, so that call takes the else
            // branch. If a fresh GUID has a zero value in any of these groups, the next call seeds
            // again instead.
            if ((p4bGuid != 0) && (p2b1Guid != 0) && (p2b2Guid != 0))
            {
                byte[] guidBytes = new byte[8];
                Random rnd = new Random();

                for (int i = 0; i < guidBytes.Length; i++)
                {
                    // Bytes within one call are kept distinct by redrawing any value already in
                    // the array. Because the array starts as zeros, IndexOf always finds a drawn
                    // 0, so 0 never ends up in it.
                    byte rndbyte = (byte)rnd.Next(0, 255);
                    while (Array.IndexOf<byte>(guidBytes, rndbyte) != -1)
                    {
                        rndbyte = (byte)rnd.Next(0, 255);
                    }
                    guidBytes[i] = rndbyte;
                }
                newguid = new Guid(p4bGuid, p2b1Guid, p2b2Guid, guidBytes);
                // The Guid constructor puts the first two random bytes in the fourth group.
                // Splitting the string form and swapping that group for the stored text leaves
                // only the last twelve hex digits varying. Example: stored 1a2b3c4d, 5e6f, 4a7b
                // and 9c8d give 1a2b3c4d-5e6f-4a7b-9c8d followed by twelve random digits.
                string[] guidGroups = newguid.ToString().Split('-');
                StringBuilder sb = new StringBuilder();
                sb.Append(guidGroups[0]).Append("-").Append(guidGroups[1]).Append("-").Append(guidGroups[2]).Append("-").Append(p2b3Guid).Append("-").Append(guidGroups[4]);
                newguid = new Guid(sb.ToString());

                if (!generatedGuidList.Contains(newguid))
                {
                    generatedGuidList.Add(newguid);
                }
                else
                {
                    // The same construction repeats until the candidate is not in the list. The
                    // Random instance from above carries on, so each round draws new bytes.
                    while (generatedGuidList.Contains(newguid))
                    {
                        guidBytes = new byte[8];

                        for (int i = 0; i < guidBytes.Length; i++)
                        {
                            byte rndbyte = (byte)rnd.Next(0, 255);
                            while (Array.IndexOf<byte>(guidBytes, rndbyte) != -1)
                            {
                                rndbyte = (byte)rnd.Next(0, 255);
                            }
                            guidBytes[i] = rndbyte;
                        }
                        newguid = new Guid(p4bGuid, p2b1Guid, p2b2Guid, guidBytes);
                        guidGroups = newguid.ToString().Split('-');
                        sb = new StringBuilder();
                        sb.Append(guidGroups[0]).Append("-").Append(guidGroups[1]).Append("-").Append(guidGroups[2]).Append("-").Append(p2b3Guid).Append("-").Append(guidGroups[4]);
                        newguid = new Guid(sb.ToString());
                    }
                    generatedGuidList.Add(newguid);
                }
                sb = null;
            }
            else
            {
                newguid = Guid.NewGuid();
                generatedGuidList.Add(newguid);
                string[] guidGroups = newguid.ToString().Split('-');
                // A group above 7FFF parses in base 16 as a negative Int16, which the Guid
                // constructor turns back into the same hex digits.
                p4bGuid = Convert.ToInt32(guidGroups[0], 16);
                p2b1Guid = Convert.ToInt16(guidGroups[1], 16);
                p2b2Guid = Convert.ToInt16(guidGroups[2], 16);
                p2b3Guid = guidGroups[3];
                guidGroups = null;
            }
            return newguid;
        }
    }
}
