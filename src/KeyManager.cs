/*
 * Wraps calls into the Superpro library so a form can find a hardware key by developer ID and read
 * its memory cells. Every method passes the same shared Superpro.packet: initializeAPIPacket
 * formats it and initializeKey initializes it. findFirstKey then looks for a unit, and the read
 * methods fetch cells through it. isValidDalvatorKey builds on readKeyValueatAddress, comparing
 * one cell's hex text with Common.validSoftwareList. Failures mostly surface as message boxes and
 * a false or null result rather than exceptions.
 */
using System;
using System.Windows.Forms;

namespace LicenseReader
{
    public class KeyManager
    {
        #region READ CELL specific data

        public const ushort COMMANDREC_ACTUALCOMMAND = 0;
        public const ushort COMMANDREC_CELLADDRESS = 1;
        public const ushort COMMANDREC_CELLVALUE = 2;
        public const ushort COMMANDREC_ACCESSCODE = 3;

        /// <summary>
        /// 5 * 1000 = 5000, which fits within ushort's 65535 maximum.
        /// </summary>
        public const ushort SAFE_GLOBALBLOCK_LENGTH = 5 * 1000;
        public const ushort UPDATE_STR_LENGTH = 300;

        /* Length to check validity of data entered in the form's textbox */
        public const ushort VALIDDATA_LENGTH = 4;
        public const ushort CELLADDRESS_LENGTH = 2;
        public const ushort MINIMUM_QUERYDATA_LENGTH = 8;

        /* Masks related constants */
        public const ushort MIN_ACCESSCODE_RANGE = 0;
        public const ushort MAX_ACCESSCODE_RANGE = 3;

        #endregion

        #region WRITE CELL specific data

        public const string OVERWRITE_ACCESS_CODE = "0";
        public const short NUMBER_OF_COMMANDS = 13;

        #endregion

        #region SetupOperator constant IDs (nSetupOperatorID public var, RNBOsproSetupOperator function parameter)

        private const short nREAD_CELL = 1;
        private const short nWRITE_CELL = 2;
        private const short nCHECK_ALGO_STATUS = 6;
        private const short nCHECK_COUNTER_STATUS = 7;
        private const short nACTIVATE_ALGO_PART1 = 8;
        private const short nACTIVATE_ALGO_PART2 = 9;
        private const short nDECREMENT_CELL = 10;
        private const short nACTIVATE_TRUSTED_PRODUCT = 11;
        private const short nRESET_OR_ADD_DIST_COUNTER = 12;
        private const short nINCREMENT_COUNTER = 13;
        private const short nBIT_MASK_AND = 14;
        private const short nBIT_MASK_OR = 15;
        private const short nDECREMENT_COUNTER_TO_ZERO = 16;
        private const short nACTIVATE_DISTRIBUTED_PRODUCT = 17;

        #endregion

        /// <summary>
        /// Returns true only when FormatPacket reports Superpro.OK. Any exception from the call,
        /// such as the native library failing to load, shows a message and returns false instead of
        /// propagating.
        /// </summary>
        public static bool initializeAPIPacket()
        {
            UInt32 values = 0;

            try
            {
                values = Superpro.RNBOsproFormatPacket(Superpro.packet, 0x1010);
                if (values != Superpro.OK)
                {
                    MessageBox.Show("Error During FormatPacket API call.", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception )
            {
                MessageBox.Show("Error During API call. Probabily SX32W.dll missing.", "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }



        /// <summary>
        /// Reads the 16-bit cell at address and returns it as lowercase hex with no leading zeros,
        /// for example 0x0AB3 becomes "ab3". Returns null with no message when the read status is
        /// not OK.
        /// </summary>
        public static string readKeyValueatAddress(ushort address)
        {
            ushort sval = 0;
            ushort memaddr = 0x00;
            ushort CellValue = 0;
            string cellvalue = "";
            string outData;

            memaddr = address;

            // CellValue is filled by reference only on a successful read; it stays 0 otherwise.
            sval = Superpro.RNBOsproRead(Superpro.packet, memaddr, ref CellValue);

            if (sval == Superpro.OK)
            {
                try
                {
                    cellvalue = Convert.ToString(CellValue, 16);
                    outData = cellvalue;
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid Hex data read", "Read", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    outData = null;
                }
            }
            else
            {
                return null;
            }
            return outData;
        }

        /// <summary>
        /// Shows the raw numeric status code in the message when initialization fails, so the
        /// caller only sees false.
        /// </summary>
        public static bool initializeKey()
        {
            ushort rval = 0;
            rval = Superpro.RNBOsproInitialize(Superpro.packet);

            if (rval == Superpro.OK)
            {
                return true;
            }
            else
            {
                MessageBox.Show("Error Initialize: " + rval);
                return false;
            }
        }

        /* Find a Key with devccode */
        public static bool findFirstKey(string devcode)
        {
            int result;   // General return value. If 0, OK, else failur

            ushort rval = 0;  /* Return code from the RNBO function */
            string DevID = "";

            ushort xdata = 0;

            DevID = devcode;

            // Codes from isValidData: 1 means empty after trimming, 2 means longer than 4
            // characters, 3 means not parseable hex. For example "12345" gives 2, "12G4" gives 3,
            // and " 1A2B " is trimmed and parsed into xdata as 0x1A2B.
            result = Common.isValidData(DevID.Trim(), Common.VALIDDATA_LENGTH, ref xdata);


            if (result == 1)
            {
                MessageBox.Show("Specify DeveloperID in input box to proceed.",
                    "FindFirstUnit", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                return false;
            }
            else if (result == 2)
            {
                MessageBox.Show("DeveloperID must be in hex with length not exceeding 4 digits.",
                    "FindFirstUnit", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                return false;
            }
            else if (result == 3)
            {
                MessageBox.Show("DeveloperID must be in hex with length not exceeding 4 digits.",
                    "FindFirstUnit", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                return false;
            }


            // xdata now holds the parsed developer ID used to search for the first attached unit.
            rval = Superpro.RNBOsproFindFirstUnit(Superpro.packet, xdata);
            if (rval != Superpro.OK)
            {
                MessageBox.Show("Key with specified Developer ID could not be found.",
                    "Find Key", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Reads cell 62 (0x3E, Common.MEMCELL_TLVSOFT) and accepts the key if its hex text matches
        /// an entry in Common.validSoftwareList, ignoring case. A cell holding 0xAB30 reads back as
        /// "ab30", upper-cases to "AB30" and matches. A failed read returns null, so ToUpper
        /// throws; the catch turns that into false.
        /// </summary>
        public static bool isValidDalvatorKey()
        {
            try
            {
                string cellvalue = readKeyValueatAddress(62);
                // Stops at the first match; an empty list would always yield false.
                for (int i = 0; i < Common.validSoftwareList.Length; i++)
                {
                    if (Common.validSoftwareList[i].ToUpper().Equals(cellvalue.ToUpper()))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

    }

}
