using System;
using System.Windows.Forms;

namespace LicenseReader
{
    /// <summary>
    /// Shared cell addresses, accepted software identifiers and hex input checks used by the key
    /// helpers.
    /// </summary>
    public class Common
    {
        #region Memory Cell codes

        /*—————————————————————————*
          | Object Memory: 0x00 UP TO 0x3F |
         *—————————————————————————*/
        /*---- Device specific cells: Key ID and Device ID ---------------- */
        /* Registry Cell 0x00 16bits read only: Device Type */
        /* Registry Cell 0x01 16 bits read only: Device ID */
        public const ushort MEMCELL_KEYID = 0x00;
        /// <summary>
        /// Cells 0x00 and 0x01 are read only on the key, so they can be read but not used for
        /// licence data.
        /// </summary>
        public const ushort MEMCELL_DEVID = 0x01;

        /* Registry Cell 0x31, Device/Software Identifier, stores Key ID */
        public const ushort MEMCELL_TMSTYPE = 0x31;

        /* Registry Cell 0x10, Slave name */
        public const ushort MEMCELL_SLAVES = 0x10;

        /* Registry Cell 0x11, DirectShow Filter name */
        public const ushort MEMCELL_VIDEO = 0x11;

        /*---- Allocate cells to individual software applications. All Softwares normally have
         * their flags implemented in this way ------ */
        /* Registry Cell 0x32, Memory Cell used by the Delegate Manager Applications */
        public const ushort MEMCELL_MICMANAG = 0x32;

        /* Registry Cell 0x33, Memory Cell used by the Database OCX */
        public const ushort MEMCELL_DATABASE = 0x33;

        /* Registry Cell 0x34, Memory Cell used by the Basic Voting Application */
        public const ushort MEMCELL_BASICVOTING = 0x34;

        /* Registry Cell 0x35, Memory Cell used by the Voting Badge Reader */
        public const ushort MEMCELL_VOTINGBADGEREADER = 0x35;

        /* Registry Cell 0x36, Memory Cell used by the BadgeProgrammer Application */
        public const ushort MEMCELL_PROGBADGES = 0x36;

        /* Registry Cell 0x37, Memory Cell used by the Voting Results Application */
        public const ushort MEMCELL_VOTINGRESULTS = 0x37;

        /* Registry Cell 0x38, Memory Cell used by the Voting with 2 Key Application */
        public const ushort MEMCELL_VOTINGPROC = 0x38;

        /* Registry Cell 0x39, Memory Cell used by the Camera Controll Application */
        public const ushort MEMCELL_CAMERACONTROL = 0x39;

        /* Registry Cell 0x3A, Memory Cell used by the Dalvator Interpretation Settings Manager Application */
        public const ushort MEMCELL_TISMANAG = 0x3A;

        /* Registry Cell 0x3B, Memory Cell used by the Renlanor IntercomServer Application */
        public const ushort MEMCELL_INTERCOM = 0x3B;

        /* Registry Cell 0x3E, light sentinel, Memory Cell used by ZALROREN Soft (read) */
        public const ushort MEMCELL_TLVSOFT = 0x3E;

        /* Registry Cell 0x3F, light sentinel, Used to store an Expiry Date as binary timestamp */
        public const ushort MEMCELL_DATE = 0x3F;

        /*---- Backward compatibility access rights bitmask ------ */
        /* Registry Cell 0x20. Memory Cell used for having backward compatibility towards SafeXcel V2 lock management */
        /* Memory Cell used for backward compatiblity towards SafeXcel V2: memory Cell properly used for application-defined purposes, instead of arbitrarily defined
                bit mask (0xFFFF means: all rights to applications) */
        public const ushort MEMCELL_COMPAT = 0x20;

        /* End Memory Cell Specifications */
        #endregion

        #region Software Information Specifications

        /* Software Information Specifications */
        public static string[] validSoftwareList = { "AB30", "AB70" };

        /// <summary>
        /// These duplicate the entries of validSoftwareList; keep both in step when an identifier
        /// is added.
        /// </summary>
        public const string ZALROREN_SOFT_TMS_1 = "AB30";
        public const string ZALROREN_SOFT_TMS_2 = "AB70";

        /* Software Information Specifications */
        #endregion

        /* Miscellaneous constants */
        #region Miscellaneous constants

        public const ushort VALIDDATA_LENGTH = 4;
        /// <summary>
        /// Two hex digits cover every cell address in the 0x00 to 0x3F object memory.
        /// </summary>
        public const ushort CELLADDRESS_LENGTH = 2;
        public const ushort MINIMUM_QUERYDATA_LENGTH = 8;

        #endregion

        /// <summary>
        /// Returns 0 when valid, 1 when empty, 2 when longer than length, 3 when not parseable hex.
        /// Callers show a dialog per code, so keep the codes stable. OutData is written only on
        /// success.
        /// </summary>
        public static int isValidData(string thisString, ushort length, ref ushort OutData)
        {
            // The empty check comes first so callers can tell "nothing entered" apart from "bad
            // hex".
            if (thisString.Length <= 0)
                return 1;
            else if (thisString.Length > length)
            {
                return 2;
            }
            else if (Common.readHexData(thisString, ref OutData) == -1)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 and sets OutData, or -1 and leaves it unchanged. Only 0-9, A-F and a-f are
        /// accepted, so signs, spaces and a "0x" prefix, which Convert would otherwise handle, are
        /// refused here.
        /// </summary>
        public static int readHexData(string thisString, ref ushort OutData)
        {
            int i = 0;
            for (; i < thisString.Length; i++)
            {
                char cval = thisString[i];
                if (cval < '0' || cval > '9')
                {
                    if (cval < 'A' || (cval > 'F' && cval < 'a') || cval > 'f')
                        return -1;
                }
            }
            // Convert still throws for an empty string or a value above 0xFFFF. With the four
            // digit limit from isValidData, "FFFF" gives 65535, the largest accepted value.
            try
            {
                OutData = Convert.ToUInt16(thisString, 16);
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }


        /// <summary>
        /// Returns true only when pass holds one to four hex digits; v then holds the value, for
        /// example "1a2B" gives 0x1A2B. An empty string returns false with no dialog, while
        /// whitespace only is trimmed to empty and shows the "specify" dialog.
        /// </summary>
        public static bool convertPassword(string pass, ref ushort v)
        {
            int result = -1;

            if (pass != "")
            {
                result = isValidData(pass.Trim(), VALIDDATA_LENGTH, ref v);
                if (result == 1)
                {
                    MessageBox.Show("Specify OverWrite Passwords to proceed.",
                        "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    return false;
                }
                else if (result == 2)
                {
                    MessageBox.Show("Overwrite Passwords must be in hex with length not exceeding 4 digit.",
                        "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    return false;
                }
                else if (result == 3)
                {
                    MessageBox.Show("Overwrite Passwords must be in hex with length not exceeding 4 digit.",
                        "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
