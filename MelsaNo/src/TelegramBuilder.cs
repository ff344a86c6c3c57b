/*
 * Builds and parses the binary telegrams of a remote-control protocol. MakeCommand lays out a
 * command body: an int32 length field, an int32 command code, the payload, and one checksum byte.
 * AddFrame then DLE-escapes the body and wraps it in STX and ETX. On receipt, CheckTelegram finds
 * one complete frame and moves it to the front of the buffer. ExtractCommand then unescapes it,
 * checks the length field and the GetChecksum byte, and decodes the payload through the
 * GetReturnValues overloads. Decoding and LocalIPAddr also write the static fields Status,
 * isHigher105, isIPv4 and isIPv6.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.NetworkInformation;


namespace MelsaNo
{
    /// <summary>
    /// Every member is static and there is no instance state, so Status, isHigher105 and the IP
    /// flags are one shared copy for all callers in the process.
    /// </summary>
    public class TelegramBuilder
    {
        /// <summary>
        /// STX opens a frame and ETX closes it. DLE is put before any data byte equal to one of
        /// these three, so an unescaped STX or ETX only ever marks a frame edge.
        /// </summary>
        public const byte STX = 2;
        public const byte ETX = 3;
        public const byte DLE = 16;
        public const int MAX_LD_BUFFER = 4095;
        /// <summary>
        /// Each command code is written as an int32 at offset 4 of the body, and ExtractCommand
        /// switches on it to pick the reply layout. MakeCommand also uses several of these codes as
        /// plain byte counts and offsets: RM_LAS_OFF = 10, RM_START_MARKING = 12, RM_EMERGENCY_STOP
        /// = 13, RM_SET_VAR = 14, RM_SET_SERIALNO = 15 and RM_SET_PARTNO = 17. Renumbering any of
        /// them would shift those layouts.
        /// </summary>
        public const int RM_CONNECTION_REQUEST = 1;
        public const int RM_CONNECTION_OFF = 2;
        public const int RM_PROGRAM_VERSION = 3;
        public const int RM_PROGRAM_STATUS = 4;
        public const int RM_MODE_REQUEST = 5;
        public const int RM_MODE_OFF = 6;
        public const int RM_JOB_OPEN = 7;
        public const int RM_JOB_SAVE = 8;
        public const int RM_LAS_ON = 9;
        public const int RM_LAS_OFF = 10;
        public const int RM_SELECT_VARIANT = 11;
        public const int RM_START_MARKING = 12;
        public const int RM_EMERGENCY_STOP = 13;
        public const int RM_SET_VAR = 14;
        public const int RM_SET_SERIALNO = 15;
        public const int RM_SET_AUTOMODE_TEMP_TRAFO = 16;
        public const int RM_SET_PARTNO = 17;
        public const int RM_RQ_EXECUTIONNO = 18;
        public const int RM_SET_IO = 19;
        public const int RM_SET_COORTRANSFORM = 20;
        public const int RM_AUTOMATIK_ON = 21;
        public const int RM_AUTOMATIK_OFF = 22;
        public const int RM_RQ_RELEASE_RTC = 23;
        public const int RM_RQ_ACQUIRE_RTC = 24;
        public const int RM_GET_IO = 25;
        public const int RM_SET_POS = 26;
        public const int RM_CHANGE_CONFIG = 27;
        public const int RM_SET_GLOBAL_TRAFO = 28;
        public const int RM_SET_ACT_SCANHEAD = 29;
        /// <summary>
        /// Codes 30 and 37 are not defined here. A defined code that has no MakeCommand case, such
        /// as RM_GET_RTCINTERNAL_STATE, makes MakeCommand return null.
        /// </summary>
        public const int RM_CHANGE_MARKING_PARAMETER = 31;
        public const int RM_IMPORT_VECTOR_GRAPHIC = 32;
        public const int RM_GET_MARKING_TIME = 33;
        public const int RM_GET_MARKING_PARAM_SET = 34;
        public const int RM_HIDE_PROGRAM_GUI = 35;
        public const int RM_SET_POWER_SCALING = 36;
        public const int RM_SET_MARKING_PARAMETER_SET = 38;
        public const int RM_GET_LAYER_NAMES = 39;
        public const int RM_MOTOR_COMMAND = 40;
        public const int RM_GET_MOTOR_STATE_COMMAND = 41;
        public const int RM_SET_VIRTUAL_FIELD_TRAFO = 42;
        public const int RM_SET_3DSYSTEM_TRAFO = 43;
        public const int RM_SET_2SCANHEAD_TRAFO = 44;
        public const int RM_SELECT_CARD = 45;
        public const int RM_CONVERT_VECTOR2POINTS = 46;
        public const int RM_ACTIVATE_LASER_BEAM = 47;
        public const int RM_CLOSE_PROGRAM = 48;
        public const int RM_SET_OPTION = 49;
        public const int RM_GET_HEAD_VALUE = 50;
        public const int RM_REPLACE_PARAMETER = 51;
        public const int RM_GET_RTCINTERNAL_STATE = 52;
        public const int RM_STL_SLICING = 53;
        public const int RM_SET_MARKING_COUNT = 54;
        public const int RM_SET_CONTROL_NODES_TRAFO = 55;
        public const int RM_APPLY_FILLING = 56;
        public const int RM_GET_EXTENDED_HEAD_STATE = 57;
        public const int RM_GET_SENSOR_DATA = 58;


        public const int OPTION_Create_RTC_List = 1;

        /// <summary>
        /// Starts at 0. ExtractCommand passes this field by ref, so each RM_PROGRAM_STATUS reply it
        /// decodes overwrites it. Test it against the RM_STATE_ masks below.
        /// </summary>
        public static uint Status = 0;
        
        /// <summary>
        /// Written by LocalIPAddr for every interface that has a unicast address. After a call they
        /// hold the support flags of the last such interface, not of the host as a whole.
        /// </summary>
        public static bool isIPv4;
        public static bool isIPv6;
        /// <summary>
        /// Set by ExtractCommand from IsVersion106 on each RM_PROGRAM_VERSION reply. It is false
        /// whenever the version text does not parse as four dot-separated integers.
        /// </summary>
        public static bool isHigher105;

        /// <summary>
        /// Bit masks over Status, several of which can be set at once, so test them with a bitwise
        /// AND. RM_STATE_NO_INIT has no bit. RM_STATE_ALL_INIT (0x000F) is the OR of the four init
        /// bits 0x1, 0x2, 0x4 and 0x8, so (Status &amp; RM_STATE_ALL_INIT) equals it only when all
        /// four are set.
        /// </summary>
        public const uint RM_STATE_NO_INIT = 0x0000;
        public const uint RM_STATE_WND_OPEN = 0x0001;
        public const uint RM_STATE_RTC_INIT = 0x0002;
        public const uint RM_STATE_LAS_INIT = 0x0004;
        public const uint RM_STATE_MOT_INIT = 0x0008;
        public const uint RM_STATE_ALL_INIT = 0x000F;
        public const uint RM_STATE_READY = 0x0010;
        public const uint RM_STATE_AUTOMODE = 0x0020;
        public const uint RM_STATE_LST_EXEC = 0x0040;
        public const uint RM_STATE_LST_EXE_ERR = 0x0080;
        public const uint RM_STATE_RM_MODE = 0x0100;
        public const uint RM_STATE_JOB_LOAD = 0x0200;
        public const uint RM_STATE_LST_CALC = 0x0400;
        public const uint RM_STATE_CMD_ERR = 0x0800;
        public const uint RM_STATE_LAS_ERR = 0x1000;
        public const uint RM_STATE_LAS_ON = 0x2000;
        public const uint RM_STATE_DEV_ERR = 0x4000;
        public const uint RM_STATE_HEAD_OK = 0x8000;
        public const uint RM_STATE_EXEC_DONE = 0x10000;
        public const uint RM_STATE_PILOT_MODE = 0x20000;
        public const uint RM_STATE_RTC_RELEASED = 0x40000;
        public const uint RM_STATE_JOB_ABORTED = 0x80000;
        public const uint RM_STATE_SWITCH_AUTOMODE = 0x100000;
        public const uint RM_STATE_AXIS_EXECUTION = 0x200000;
        public const uint RM_STATE_DEV_RUNNING = 0x400000;

        /// <summary>
        /// Escapes a body by writing a DLE before each STX, ETX or DLE byte; other bytes are copied
        /// unchanged. The loop walks all of iarr, so len must be at least iarr.Length for the
        /// scratch array to fit. On return len holds the escaped length. Example: {1, 2, 3} with
        /// len 3 gives {1, 16, 2, 16, 3} and len 5, because 2 and 3 are STX and ETX.
        /// </summary>
        public static byte[] DLECorrection(byte[] iarr, ref int len)
        {
            int i, j;
            // 2 * len is the worst case, where every byte needs its own DLE.
            byte[] newarr = new byte[2 * len];

            j = 0;
            for (i = 0; i < iarr.Length; i++)
            {
                if (iarr[i] == STX || iarr[i] == ETX || iarr[i] == DLE)
                {
                    newarr[j++] = DLE;
                }
                newarr[j] = iarr[i];
                j++;
            }
            // j counts the bytes actually written, between len and 2 * len, and the result is
            // trimmed to that size.
            byte[] result = new byte[j];
            Array.Copy(newarr, result, j);
            len = j;
            return result;
        }

        /// <summary>
        /// Turns a body into a frame: STX, the escaped body, then ETX. len goes in as the body
        /// length and comes out as the frame length. Example: body {1, 2, 3} escapes to five bytes
        /// at indexes 1..5, ETX lands at index 6, and len ends as 7.
        /// </summary>
        public static byte[] AddFrame(byte[] iarr, ref int len)
        {
            // Room for the worst-case escaped body plus one STX and one ETX.
            byte[] arr_new = new byte[2 * len + 2];
            byte[] result;

            arr_new[0] = STX;
            // C# evaluates arguments left to right. DLECorrection has therefore already changed
            // len to the escaped length when the last argument is read, so the copy moves the
            // whole escaped body.
            Array.Copy(DLECorrection(iarr, ref len), 0, arr_new, 1, len);
            // The pre-increment places ETX right after the last escaped byte. The following len++
            // then makes len count STX, the body and ETX.
            arr_new[++len] = ETX;
            len++;
            result = new byte[len];
            Array.Copy(arr_new, result, len);
            return result;
        }

        /// <summary>
        /// Builds an unframed command body for cmdnr from args. The length field is at 0, the
        /// command code at 4, the payload from 8, and a checksum byte is last. The length field
        /// holds len - 5: the bytes after the field, minus the checksum, which is the same count
        /// ExtractCommand checks on replies. Text is written two bytes per char with two zero bytes
        /// after it. Null comes back for a code without a case, for values RM_SET_IO or RM_GET_IO
        /// rejects, and on a failed cast. AddFrame turns a non-null result into a frame.
        /// </summary>
        public static byte[] MakeCommand(int cmdnr, params object[] args)
        {
            int len = 0;
            byte[] result = null;
            byte[] buf;
            int i;

            // Only InvalidCastException is caught and turned into null. Other failures reach the
            // caller: too few args throws IndexOutOfRangeException, and text that Convert cannot
            // parse as a number throws FormatException.
            try
            {
                switch (cmdnr)
                {
                    // The payload is the password text plus a two-byte terminator. It is read with
                    // a direct cast, so a non-string argument throws InvalidCastException and the
                    // result is null. Example: "ab" gives len 15 and length field 10, with the
                    // chars at 8..11, zeros at 12..13 and the checksum at 14.
                    case RM_CONNECTION_REQUEST:         // (password)
                        string password = (string)args[0];
                        len = 2 * password.Length + 2 + 8 + 1;                  // UTF-16 coded string + termination byte 0, int 4 byte and crc
                        result = new byte[len];
                        // len - 5 leaves out the 4-byte field itself and the checksum byte. For
                        // "ab" that is 10: 4 bytes of command code, 4 of text and 2 of terminator.
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        // BitConverter.GetBytes(char) yields the char's two UTF-16 bytes in
                        // machine byte order. On little-endian machines this is the layout
                        // Encoding.Unicode reads back in GetReturnValues.
                        buf = new byte[password.Length * 2];                    // UTF-16
                        for (i = 0; i < password.Length; i++)                   // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(password[i]), 0, buf, i * 2, 2);
                        // len - 11 equals 2 * password.Length, the whole encoded password.
                        Array.Copy(buf, 0, result, 8, len - 11);
                        result[len - 3] = 0;
                        result[len - 2] = 0;
                        break;
                    // These commands carry no payload, so the body is 9 bytes: length field 4, the
                    // command code and the checksum. Example on a little-endian machine:
                    // RM_CONNECTION_OFF gives 4,0,0,0, then 2,0,0,0, then checksum 6, since the
                    // bytes sum to 6.
                    case RM_CONNECTION_OFF:             // (void)
                    case RM_PROGRAM_VERSION:            // (void)
                    case RM_PROGRAM_STATUS:             // (void)
                    case RM_MODE_REQUEST:               // (void)
                    case RM_MODE_OFF:                   // (void)
                    case RM_LAS_ON:                     // (void)
                    case RM_LAS_OFF:                    // (void)
                    case RM_START_MARKING:              // (void)
                    case RM_EMERGENCY_STOP:             // (void)
                    case RM_AUTOMATIK_ON:               // (void)
                    case RM_AUTOMATIK_OFF:              // (void)
                    case RM_RQ_RELEASE_RTC:             // (void)
                    case RM_RQ_ACQUIRE_RTC:             // (void)
                    case RM_GET_MARKING_TIME:           // (void)
                    case RM_GET_MARKING_PARAM_SET:      // (void)
                    case RM_GET_LAYER_NAMES:            // (void)
                    case RM_CLOSE_PROGRAM:              // (void)
                        len = 9;                                                // command and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        break;
                    // The filename and its terminator are followed by args[1] as an int32. Three
                    // constants act as numbers here: RM_EMERGENCY_STOP (13), RM_SET_SERIALNO (15)
                    // and RM_LAS_OFF (10). So len = 2n + 15, the name copy is len - 15 = 2n bytes,
                    // the terminator sits at len - 7 and len - 6 (that is, 2n + 8 and 2n + 9), and
                    // the int goes at 2n + 10. Example: "a" gives len 17, the char at 8..9, zeros
                    // at 10..11, the int at 12..15 and the checksum at 16.
                    case RM_JOB_OPEN:                   // (filename)
                    case RM_JOB_SAVE:                   // (filename)
                        string name = Convert.ToString(args[0]);
                        len = 2 * name.Length + 2 + RM_EMERGENCY_STOP;          // UTF-16 coded string + termination byte 0, int 4 byte and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[name.Length * 2];                        // UTF-16
                        for (i = 0; i < name.Length; i++)                       // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(name[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, len - RM_SET_SERIALNO);
                        result[len - 7] = 0;
                        result[len - 6] = 0;
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[1]));   // True or False passed to the marking program
                        Array.Copy(buf, 0, result, 2 * name.Length + RM_LAS_OFF, 4);
                        break;
                    // Only int values 1 to 3 take a text from args[1]. Any other value sends an
                    // empty text, and args[1] is then not read. The int sits at 8 and the text
                    // starts at 12, where RM_START_MARKING serves as 12. Example: value 5 gives
                    // len 15, with the int at 8..11, zeros at 12..13 and the checksum at 14.
                    case RM_SELECT_VARIANT:             // (int-value, description | layout_name)
                        int int_value = Convert.ToInt32(args[0]);
                        string descr;
                        if (int_value >= 1 && int_value <= 3)
                            descr = Convert.ToString(args[1]);
                        else
                            descr = "";
                        len = 2 * descr.Length + 2 + RM_EMERGENCY_STOP;          // UTF-16 coded string + termination byte 0, int 4 byte and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(int_value);
                        Array.Copy(buf, 0, result, 8, 4);                       // int-value
                        buf = new byte[descr.Length * 2];                       // UTF-16
                        for (i = 0; i < descr.Length; i++)                      // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(descr[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, RM_START_MARKING, len - RM_SET_SERIALNO);
                        result[len - 3] = 0;
                        result[len - 2] = 0;
                        break;
                    // Only args[0] and args[1] are read. Both are UTF-16 texts, each followed by
                    // two zero bytes. With m and v as their lengths, the second text starts at 2m
                    // + 10 (RM_LAS_OFF used as 10), and len = 2m + 2v + 13 leaves the checksum at
                    // 2m + 2v + 12. Example: "AB" and "x" give len 19, the second text at 14..15,
                    // its terminator at 16..17 and the checksum at 18.
                    case RM_SET_VAR:                    // (marking string, variable id string, value, var type, ID)
                        string marking = Convert.ToString(args[0]);
                        string varname = Convert.ToString(args[1]);
                        len = 2 * marking.Length + 2 * varname.Length + 4 + 9;    // UTF-16 coded string + termination byte 0, int 4 byte and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[marking.Length * 2];                     // UTF-16
                        for (i = 0; i < marking.Length; i++)                    // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(marking[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, 2 * marking.Length);      // copy variable id at pos 8
                        result[2 * marking.Length + 8] = 0;                     // termination byte
                        result[2 * marking.Length + 9] = 0;                     // termination byte
                        buf = new byte[varname.Length * 2];                     // UTF-16
                        for (i = 0; i < varname.Length; i++)                    // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(varname[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 2 * marking.Length + RM_LAS_OFF, 2 * varname.Length);   // copy variable id at pos 4
                        result[len - 3] = 0;                                    // termination byte
                        result[len - 2] = 0;                                    // termination byte
                        break;
                    // The text and its terminator start at 8. Two int32 values follow: args[1] at
                    // 2n + 10 and args[2] at 2n + 14, with RM_LAS_OFF and RM_SET_VAR serving as 10
                    // and 14. len = 2n + 19 (RM_SET_PARTNO as 17 plus the terminator), so the
                    // checksum lands at 2n + 18, directly after the second int.
                    case RM_SET_SERIALNO:               // (variable id, value, var-type)
                        string varid = Convert.ToString(args[0]);
                        len = 2 * varid.Length + 2 + RM_SET_PARTNO;             // UTF-16 coded string + termination byte 0, int 4 byte and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[varid.Length * 2];                       // UTF-16
                        for (i = 0; i < varid.Length; i++)                      // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(varid[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, 2 * varid.Length);        // copy variable id at pos 8
                        result[2 * varid.Length + 8] = 0;                       // termination byte
                        result[2 * varid.Length + 9] = 0;                       // termination byte
                        // put value from the long integer argument
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[1]));
                        Array.Copy(buf, 0, result, 2 * varid.Length + RM_LAS_OFF, 4);
                        // put var type for the long integer argument
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[2]));
                        Array.Copy(buf, 0, result, 2 * varid.Length + RM_SET_VAR, 4);
                        break;
                    // A single int32 from args[0] goes at 8. len is 13, the value of
                    // RM_EMERGENCY_STOP, which puts the checksum at 12.
                    case RM_SET_PARTNO:                 // (int-arg)
                    case RM_SET_ACT_SCANHEAD:           // (int-arg)
                    case RM_HIDE_PROGRAM_GUI:           // (int-arg)
                    case RM_SET_OPTION:                 // (int/long-arg)
                        len = RM_EMERGENCY_STOP;                                // int 4 byte and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[0]));
                        Array.Copy(buf, 0, result, 8, 4);                       // copy int-value
                        break;
                    // Same 9-byte body as the payload-free group above: length field 4, the code
                    // and the checksum.
                    case RM_RQ_EXECUTIONNO:             // (void)
                        len = 9;                                                // command and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        break;
                    // An io type outside 1..3 gives null, and no checksum is written. Types 1 and
                    // 2 use an 8-char pattern and type 3 a 2-char one. Longer patterns keep only
                    // their leading chars; shorter ones are padded on the left with 'X'. Example:
                    // type 1 with "101" becomes "XXXXX101" and len 31, with the type at 8..11, the
                    // chars at 12..27, zeros at 28..29 and the checksum at 30.
                    case RM_SET_IO:                     // (io type 1..3, bit pattern)
                        int io_type = Convert.ToInt32(args[0]);
                        string io_pattern = Convert.ToString(args[1]);
                        if (io_type > 3 || io_type < 1)
                        {
                            result = null;
                        }
                        else
                        {
                            if (io_type < 3)
                            {
                                if (io_pattern.Length > 8)
                                    io_pattern = io_pattern.Substring(0, 8);
                                else
                                    io_pattern = io_pattern.PadLeft(8, 'X');
                            }
                            else if (io_pattern.Length > 2)
                                io_pattern = io_pattern.Substring(0, 2);
                            else
                                io_pattern = io_pattern.PadLeft(2, 'X');
                            // This length covers the 8 header bytes, the type int, the pattern,
                            // the terminator and the checksum.
                            len = 2 * io_pattern.Length + 2 + 13;               // int 4 byte, UTF-16 coded string + termination and crc
                            result = new byte[len];
                            buf = BitConverter.GetBytes(len - 5);               // len without stx, dle, ETX and crc
                            buf.CopyTo(result, 0);
                            buf = BitConverter.GetBytes(cmdnr);
                            Array.Copy(buf, 0, result, 4, 4);                   // copy command code at pos 4
                            buf = BitConverter.GetBytes(io_type);
                            Array.Copy(buf, 0, result, 8, 4);                   // io type
                            buf = new byte[io_pattern.Length * 2];              // UTF-16
                            for (i = 0; i < io_pattern.Length; i++)             // UTF-16 coding
                                Array.Copy(BitConverter.GetBytes(io_pattern[i]), 0, buf, i * 2, 2);
                            Array.Copy(buf, 0, result, 12, 2 * io_pattern.Length);
                            result[2 * io_pattern.Length + 12] = 0;             // termination byte
                            result[2 * io_pattern.Length + 13] = 0;             // termination byte
                        }
                        break;
                    // Three doubles go at 8, 16 and 24. Only when exactly four args are given is
                    // the fourth written, as an int32 at 32, which grows len from 33 to 37. Any
                    // other count leaves that int out, and arguments beyond the fourth are
                    // ignored.
                    case RM_SET_AUTOMODE_TEMP_TRAFO:    // (double, double, double [, int-arg])
                    case RM_SET_COORTRANSFORM:          // (double, double, double [, int-arg])
                        len = 33;                                               // 3 doubles and crc
                        if (args.Length == 4)
                            len += 4;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[0]));
                        Array.Copy(buf, 0, result, 8, 8);
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[1]));
                        Array.Copy(buf, 0, result, 16, 8);
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[2]));
                        Array.Copy(buf, 0, result, 24, 8);
                        if (args.Length == 4)
                        {
                            buf = BitConverter.GetBytes(Convert.ToInt32(args[3]));
                            Array.Copy(buf, 0, result, 32, 4);
                        }
                        break;
                    // Only selectors 1, 4 and 5 build a body. Any other value returns null before
                    // a checksum is computed.
                    case RM_GET_IO:                     // (int-arg 1, 4 or 5)
                        int io_select = Convert.ToInt32(args[0]);
                        if (io_select != 1 && io_select != 4 && io_select != 5)
                        {
                            result = null;
                            break;
                        }
                        len = RM_EMERGENCY_STOP;                                // int 4 byte and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(io_select);
                        Array.Copy(buf, 0, result, 8, 4);                       // copy int-value
                        break;
                    // Three doubles at 8, 16 and 24, and the checksum at 32.
                    case RM_SET_POS:                    // (x, y, z)
                    case RM_SET_VIRTUAL_FIELD_TRAFO:    // (double, double, double)
                        len = 33;                                               // 3 doubles and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[0]));
                        Array.Copy(buf, 0, result, 8, 8);
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[1]));
                        Array.Copy(buf, 0, result, 16, 8);
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[2]));
                        Array.Copy(buf, 0, result, 24, 8);
                        break;
                    // One UTF-16 text plus its terminator; len - 11 is the 2n text bytes. Example:
                    // "ab" gives len 15, with the text at 8..11, zeros at 12..13 and the checksum
                    // at 14.
                    case RM_CHANGE_CONFIG:              // (string)
                    case RM_CHANGE_MARKING_PARAMETER:   // (string)
                        string config = Convert.ToString(args[0]);
                        len = 2 * config.Length + 2 + 9;                        // UTF-16 coded string + termination byte 0 and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[config.Length * 2];                      // UTF-16
                        for (i = 0; i < config.Length; i++)                     // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(config[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, len - 11);
                        result[len - 3] = 0;
                        result[len - 2] = 0;
                        break;
                    // Four doubles fill 8..39, then args[4] goes as an int32 at 40..43 and the
                    // checksum at 44. This case needs at least five args.
                    case RM_SET_GLOBAL_TRAFO:           // (4 doubles, int-arg)
                        len = 45;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        for (i = 0; i < 4; i++)
                        {
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[i]));
                            Array.Copy(buf, 0, result, 8 + i * 8, 8);
                        }
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[4]));
                        Array.Copy(buf, 0, result, 40, 4);
                        break;
                    case RM_IMPORT_VECTOR_GRAPHIC:      // (filename, 4 doubles [, layer], int-arg)
                        string graphic_file = Convert.ToString(args[0]);
                        string graphic_layer;
                        // The layer name is optional: with six arguments args[5] is the int, and the
                        // int is always read from the last argument below.
                        if (args.Length > 6)
                            graphic_layer = Convert.ToString(args[5]);
                        else
                            graphic_layer = "";
                        // With f and l as the file and layer text lengths, this comes to 2f + 2l +
                        // 51.
                        len = 2 * graphic_file.Length + 2 + 32 + 2 * graphic_layer.Length + 2 + 4 + 9;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        // The terminator is built into buf, so a single copy moves the text and
                        // its two zero bytes to offset 8. The four doubles from args[1..4] then
                        // follow at 2f + 10.
                        buf = new byte[graphic_file.Length * 2 + 2];            // UTF-16 with termination
                        for (i = 0; i < graphic_file.Length; i++)               // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(graphic_file[i]), 0, buf, i * 2, 2);
                        buf[2 * graphic_file.Length] = 0;
                        buf[2 * graphic_file.Length + 1] = 0;
                        Array.Copy(buf, 0, result, 8, 2 * graphic_file.Length + 2);
                        for (i = 0; i < 4; i++)
                        {
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[i + 1]));
                            Array.Copy(buf, 0, result, 2 * graphic_file.Length + 10 + i * 8, 8);
                        }
                        buf = new byte[graphic_layer.Length * 2 + 2];           // UTF-16 with termination
                        for (i = 0; i < graphic_layer.Length; i++)              // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(graphic_layer[i]), 0, buf, i * 2, 2);
                        buf[2 * graphic_layer.Length] = 0;
                        buf[2 * graphic_layer.Length + 1] = 0;
                        // The layer text and its terminator go right after the four doubles, at 2f
                        // + 42 = 2f + 10 + 32. An empty layer writes only the two zero bytes.
                        Array.Copy(buf, 0, result, 2 * graphic_file.Length + 42, 2 * graphic_layer.Length + 2);
                        // The int always comes from the last argument, whether or not a layer was
                        // given, and lands at 2(f + l) + 44.
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[args.Length - 1]));
                        Array.Copy(buf, 0, result, 2 * (graphic_file.Length + graphic_layer.Length) + 44, 4);
                        break;
                    // A double at 8..15, args[1] as an int32 at 16..19, and the checksum at 20.
                    case RM_SET_POWER_SCALING:          // (double, int-arg)
                        len = 21;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[0]));
                        Array.Copy(buf, 0, result, 8, 8);
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[1]));
                        Array.Copy(buf, 0, result, 16, 4);
                        break;
                    // Two UTF-16 texts, each ended by two zero bytes. With a and b as their
                    // lengths, the second starts at 2a + 10 and its terminator at term_pos = 2(a +
                    // b) + 10. That leaves the checksum at 2(a + b) + 12 = len - 1.
                    case RM_SET_MARKING_PARAMETER_SET:  // (string, string)
                        string param_first = Convert.ToString(args[0]);
                        string param_second = Convert.ToString(args[1]);
                        len = 8 + 2 * (param_first.Length + param_second.Length) + 4 + 1;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[param_first.Length * 2];                 // UTF-16
                        for (i = 0; i < param_first.Length; i++)                // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(param_first[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, 2 * param_first.Length);
                        result[2 * param_first.Length + 8] = 0;                 // termination byte
                        result[2 * param_first.Length + 9] = 0;                 // termination byte
                        buf = new byte[param_second.Length * 2];                // UTF-16
                        for (i = 0; i < param_second.Length; i++)               // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(param_second[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 10 + 2 * param_first.Length, 2 * param_second.Length);
                        int term_pos = 2 * (param_first.Length + param_second.Length) + 10;
                        result[term_pos] = 0;                                   // termination byte
                        result[term_pos + 1] = 0;                               // termination byte
                        break;
                    // The name and its terminator are followed by an int32 at 2n + 10, a double at
                    // 2n + 14 and an int32 at 2n + 22. len = 2n + 27 puts the checksum at 2n + 26.
                    case RM_MOTOR_COMMAND:              // (string, int-arg, double, int-arg)
                        string motor_name = Convert.ToString(args[0]);
                        len = 8 + 2 * motor_name.Length + 2 + 17;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[motor_name.Length * 2];                  // UTF-16
                        for (i = 0; i < motor_name.Length; i++)                 // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(motor_name[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, 2 * motor_name.Length);
                        result[2 * motor_name.Length + 8] = 0;                  // termination byte
                        result[2 * motor_name.Length + 9] = 0;                  // termination byte
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[1]));
                        Array.Copy(buf, 0, result, 2 * motor_name.Length + 10, 4);
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[2]));
                        Array.Copy(buf, 0, result, 2 * motor_name.Length + 14, 8);
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[3]));
                        Array.Copy(buf, 0, result, 2 * motor_name.Length + 22, 4);
                        break;
                    // A fixed int32 of 1 sits at 8, and the name starts at 12. len = 2n + 15
                    // leaves the terminator at 2n + 12..13 and the checksum at 2n + 14.
                    case RM_GET_MOTOR_STATE_COMMAND:    // (string)
                        string motor_state_name = Convert.ToString(args[0]);
                        len = 8 + 2 * motor_state_name.Length + 7;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(1);
                        Array.Copy(buf, 0, result, 8, 4);
                        buf = new byte[motor_state_name.Length * 2];            // UTF-16
                        for (i = 0; i < motor_state_name.Length; i++)           // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(motor_state_name[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 12, 2 * motor_state_name.Length);
                        result[2 * motor_state_name.Length + 12] = 0;           // termination byte
                        result[2 * motor_state_name.Length + 13] = 0;           // termination byte
                        break;
                    // Seven doubles at 8 + 8i, covering 8..63, with the checksum at 64.
                    case RM_SET_3DSYSTEM_TRAFO:         // (7 doubles)
                        len = 65;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        for (i = 0; i < 7; i++)
                        {
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[i]));
                            Array.Copy(buf, 0, result, 8 + i * 8, 8);
                        }
                        break;
                    // Twelve doubles at 8 + 8i, covering 8..103, with the checksum at 104.
                    case RM_SET_2SCANHEAD_TRAFO:        // (12 doubles)
                        len = 105;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        for (i = 0; i < 12; i++)
                        {
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[i]));
                            Array.Copy(buf, 0, result, 8 + i * 8, 8);
                        }
                        break;
                    // Two int32 values at 8 and 12, with the checksum at 16.
                    case RM_SELECT_CARD:                // (int-arg, int-arg)
                    case RM_GET_HEAD_VALUE:             // (int-arg, int-arg)
                    case RM_GET_EXTENDED_HEAD_STATE:    // (int-arg, int-arg)
                    case RM_GET_SENSOR_DATA:            // (int-arg, int-arg)
                        len = 17;                                               // 2 ints and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[0]));
                        Array.Copy(buf, 0, result, 8, 4);
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[1]));
                        Array.Copy(buf, 0, result, 12, 4);
                        break;
                    // The name and its terminator are followed by a double at 2n + 10, an int32 at
                    // 2n + 18 and an int32 at 2n + 22. len = 2n + 27 puts the checksum at 2n + 26.
                    case RM_CONVERT_VECTOR2POINTS:      // (string, double, int-arg, int-arg)
                        string vector_name = Convert.ToString(args[0]);
                        len = 8 + 2 * vector_name.Length + 19;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[vector_name.Length * 2];                 // UTF-16
                        for (i = 0; i < vector_name.Length; i++)                // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(vector_name[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, 2 * vector_name.Length);
                        result[2 * vector_name.Length + 8] = 0;                 // termination byte
                        result[2 * vector_name.Length + 9] = 0;                 // termination byte
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[1]));
                        Array.Copy(buf, 0, result, 2 * vector_name.Length + 10, 8);
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[2]));
                        Array.Copy(buf, 0, result, 2 * vector_name.Length + 18, 4);
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[3]));
                        Array.Copy(buf, 0, result, 2 * vector_name.Length + 22, 4);
                        break;
                    // args[4] only switches the layout and is not sent. When true, the third value
                    // is an int32 and the body is 37 bytes: doubles at 8 and 16, the int at 24, a
                    // double at 28 and the checksum at 36. When false, all four values are doubles
                    // at 8, 16, 24 and 32, and the body is 41 bytes.
                    case RM_ACTIVATE_LASER_BEAM:        // (double, double, int/double, double, flag)
                        bool int_third = Convert.ToBoolean(args[4]);
                        if (int_third)
                            len = 37;
                        else
                            len = 41;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[0]));
                        Array.Copy(buf, 0, result, 8, 8);
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[1]));
                        Array.Copy(buf, 0, result, 16, 8);
                        if (int_third)
                        {
                            buf = BitConverter.GetBytes(Convert.ToInt32(args[2]));
                            Array.Copy(buf, 0, result, 24, 4);
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[3]));
                            Array.Copy(buf, 0, result, 28, 8);
                        }
                        else
                        {
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[2]));
                            Array.Copy(buf, 0, result, 24, 8);
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[3]));
                            Array.Copy(buf, 0, result, 32, 8);
                        }
                        break;
                    // The name and its terminator are followed by an int32 at 2n + 10 and a double
                    // at 2n + 14. A fourth argument adds a second text at 2n + 22 with its own
                    // terminator. An empty fourth text still gets the longer len; its block is
                    // skipped and the two zeroed bytes there act as its terminator. Example: name
                    // "a" alone gives len 25 with the checksum at 24; adding "b" gives len 29 with
                    // the checksum at 28.
                    case RM_REPLACE_PARAMETER:          // (string, int-arg, double [, string])
                        string replace_name = Convert.ToString(args[0]);
                        string replace_extra;
                        if (args.Length > 3)
                        {
                            replace_extra = Convert.ToString(args[3]);
                            len = 2 * (replace_name.Length + replace_extra.Length) + 4 + 21;
                        }
                        else
                        {
                            replace_extra = "";
                            len = 2 * replace_name.Length + 2 + 21;
                        }
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[replace_name.Length * 2];                // UTF-16
                        for (i = 0; i < replace_name.Length; i++)               // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(replace_name[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, 2 * replace_name.Length);
                        result[2 * replace_name.Length + 8] = 0;                // termination byte
                        result[2 * replace_name.Length + 9] = 0;                // termination byte
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[1]));
                        Array.Copy(buf, 0, result, 2 * replace_name.Length + 10, 4);
                        buf = BitConverter.GetBytes(Convert.ToDouble(args[2]));
                        Array.Copy(buf, 0, result, 2 * replace_name.Length + 14, 8);
                        if (replace_extra.Length > 0)
                        {
                            buf = new byte[replace_extra.Length * 2];           // UTF-16
                            for (i = 0; i < replace_extra.Length; i++)          // UTF-16 coding
                                Array.Copy(BitConverter.GetBytes(replace_extra[i]), 0, buf, i * 2, 2);
                            Array.Copy(buf, 0, result, 22 + 2 * replace_name.Length, 2 * replace_extra.Length);
                            result[2 * (replace_name.Length + replace_extra.Length) + 22] = 0;  // termination byte
                            result[2 * (replace_name.Length + replace_extra.Length) + 23] = 0;  // termination byte
                        }
                        break;
                    // The file name and its terminator start at 8, and the seven doubles from
                    // args[1..7] at 2f + 10. Optional values follow: args[8] as a uint at 2f + 66,
                    // args[9] as a double at 2f + 70, and args[10] and args[11] as int32 at 2f +
                    // 78 and 2f + 82. More than ten args reads both args[10] and args[11], so that
                    // form needs twelve.
                    case RM_STL_SLICING:                // (filename, 7 doubles [, uint [, double [, int, int]]])
                        string stl_file = Convert.ToString(args[0]);
                        len = 2 * stl_file.Length + 2 + 56 + 4 + 2 + 9;
                        // Exactly ten args add 8 bytes and more than ten add 24. Eight or nine
                        // args keep the base length; with eight, the uint slot stays zero.
                        if (args.Length == 10)
                            len += 8;
                        else if (args.Length > 10)
                            len += 24;
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[stl_file.Length * 2 + 2];                // UTF-16 with termination
                        for (i = 0; i < stl_file.Length; i++)                   // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(stl_file[i]), 0, buf, i * 2, 2);
                        buf[2 * stl_file.Length] = 0;
                        buf[2 * stl_file.Length + 1] = 0;
                        Array.Copy(buf, 0, result, 8, 2 * stl_file.Length + 2);
                        for (i = 0; i < 7; i++)
                        {
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[i + 1]));
                            Array.Copy(buf, 0, result, 2 * stl_file.Length + 10 + i * 8, 8);
                        }
                        if (args.Length > 8)
                        {
                            buf = BitConverter.GetBytes(Convert.ToUInt32(args[8]));
                            Array.Copy(buf, 0, result, 2 * stl_file.Length + 66, 4);
                        }
                        if (args.Length > 9)
                        {
                            buf = BitConverter.GetBytes(Convert.ToDouble(args[9]));
                            Array.Copy(buf, 0, result, 2 * stl_file.Length + 70, 8);
                        }
                        if (args.Length > 10)
                        {
                            buf = BitConverter.GetBytes(Convert.ToInt32(args[10]));
                            Array.Copy(buf, 0, result, 2 * stl_file.Length + 78, 4);
                            buf = BitConverter.GetBytes(Convert.ToInt32(args[11]));
                            Array.Copy(buf, 0, result, 2 * stl_file.Length + 82, 4);
                        }
                        break;
                    // The name and its terminator are followed by args[1] as an int32 at 2n + 10.
                    // len = 2n + 15 (RM_EMERGENCY_STOP as 13 plus the terminator) puts the
                    // checksum at 2n + 14.
                    case RM_SET_MARKING_COUNT:          // (string, int-arg)
                    case RM_APPLY_FILLING:              // (string, int-arg)
                        string entity_name = Convert.ToString(args[0]);
                        len = 2 * entity_name.Length + 2 + RM_EMERGENCY_STOP;   // UTF-16 coded string + termination byte 0, int 4 byte and crc
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        buf = new byte[entity_name.Length * 2];                 // UTF-16
                        for (i = 0; i < entity_name.Length; i++)                // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(entity_name[i]), 0, buf, i * 2, 2);
                        Array.Copy(buf, 0, result, 8, 2 * entity_name.Length);
                        result[2 * entity_name.Length + 8] = 0;                 // termination byte
                        result[2 * entity_name.Length + 9] = 0;                 // termination byte
                        buf = BitConverter.GetBytes(Convert.ToInt32(args[1]));
                        Array.Copy(buf, 0, result, 2 * entity_name.Length + 10, 4);
                        break;
                    // The arrays are cast, not converted, so they must be exactly int[] and
                    // double[]; any other type throws InvalidCastException and the result is null.
                    // The x, y and z arrays must each hold at least as many entries as ids.
                    case RM_SET_CONTROL_NODES_TRAFO:    // (int[] ids, double[] x, double[] y, double[] z)
                        int[] node_ids = (int[])args[0];
                        double[] node_x = (double[])args[1];
                        double[] node_y = (double[])args[2];
                        double[] node_z = (double[])args[3];
                        // Each node takes 28 bytes (an int32 id plus three doubles), starting at 8
                        // + 28i. Example: two nodes give len 65, the second node at 36..63 and the
                        // checksum at 64. An empty ids array gives the 9-byte body.
                        len = 9 + 28 * node_ids.Length;                         // per node int + 3 doubles
                        result = new byte[len];
                        buf = BitConverter.GetBytes(len - 5);                   // len without stx, dle, ETX and crc
                        buf.CopyTo(result, 0);
                        buf = BitConverter.GetBytes(cmdnr);
                        Array.Copy(buf, 0, result, 4, 4);                       // copy command code at pos 4
                        for (i = 0; i < node_ids.Length; i++)
                        {
                            buf = BitConverter.GetBytes(node_ids[i]);
                            Array.Copy(buf, 0, result, 8 + i * 28, 4);
                            buf = BitConverter.GetBytes(node_x[i]);
                            Array.Copy(buf, 0, result, 12 + i * 28, 8);
                            buf = BitConverter.GetBytes(node_y[i]);
                            Array.Copy(buf, 0, result, 20 + i * 28, 8);
                            buf = BitConverter.GetBytes(node_z[i]);
                            Array.Copy(buf, 0, result, 28 + i * 28, 8);
                        }
                        break;
                    // Any code without a case gives null, and no checksum is computed for it.
                    default:
                        result = null;
                        break;
                }
            } catch (InvalidCastException)
            {
                // A failed cast discards any partly built body.
                len = 0;
                result = null;
            }
            // The checksum covers every byte before it, length field included, and fills the last
            // byte, which each case leaves free.
            if (result != null)
                result[len-1] = GetChecksum(result, len - 1);

            return result;
        }

        /// <summary>
        /// Looks for one complete frame in received bytes. A DLE makes the loop skip the next byte,
        /// so escaped STX or ETX inside data do not count. Returns -1 for a second STX before the
        /// ETX or an ETX with no STX, 1 when a frame is found, and 0 when no ETX has arrived yet.
        /// On 1 the frame from STX to ETX is moved to the front of buf, dropping any bytes before
        /// the STX. This matters because ExtractCommand treats buf[0] as the STX.
        /// </summary>
        public static int CheckTelegram(byte[] buf, out byte[] recbuf)
        {
            bool start = false;
            int pos_start = 0;

            recbuf = null;

            for( int i=0; i<buf.Length; i++)
            {
                if (buf[i] == STX)
                {
                    // On a second STX before any ETX, -1 returns with buf unchanged and recbuf
                    // null.
                    if (start)
                        return -1;
                    start = true;
                    pos_start = i;
                }
                else if (buf[i] == ETX)
                {
                    if (!start)
                        return -1;
                    if (i < buf.Length - 1)
                    {
                        // Bytes after the ETX go to recbuf as the start of the next telegram.
                        // Example: {9, STX, 5, ETX, STX, 7} gives recbuf {STX, 7} and buf {STX, 5,
                        // ETX, ETX, STX, 7}. Bytes past the moved frame keep their old values;
                        // ExtractCommand stops at the first unescaped ETX and never reads them.
                        recbuf = new byte[buf.Length - i - 1];
                        Array.Copy(buf, i + 1, recbuf, 0, buf.Length - i - 1);
                        Array.Copy(buf, pos_start, buf, 0, i + 1 - pos_start);
                    }
                    else
                    {
                        Array.Copy(buf, pos_start, buf, 0, buf.Length - pos_start);
                        recbuf = null;
                    }
                    return 1;
                }
                else if (buf[i] == DLE) // the next character is masked
                {
                    // Skips the escaped byte, so a data byte equal to STX or ETX is not taken as a
                    // frame edge.
                    i++;
                }
            }
            // No ETX yet: recbuf gets a full copy of buf, and buf is left unchanged even if it
            // holds an STX.
            recbuf = new byte[buf.Length];
            Array.Copy(buf, 0, recbuf, 0, buf.Length);
            return 0;         // nothing found continue receiving
        }

        /// <summary>
        /// Decodes a frame whose STX is at buf[0], as CheckTelegram arranges. Negative returns are
        /// frame errors: -2 no ETX, -3 fewer than 8 body bytes, -4 length field mismatch, -5 bad
        /// checksum. Otherwise cmdnr is set and the return is the reply's int32 result, 1 for a
        /// decoded query, or 0 when the reply shape is not recognised. buf is replaced by the
        /// unescaped body or, for decoded queries, by the value's bytes.
        /// </summary>
        public static int ExtractCommand(ref int cmdnr, ref byte[] buf)
        {
            byte[] rgt = null, tgr = null;
            int len = 0, len1, i;
            int pos = -1;

            try
            {

                // The scan looks only for DLE and the first unescaped ETX. The STX at index 0 is
                // skipped later by copying from index 1.
                for (i = 0; i < buf.Length; i++)
                {
                    if (buf[i] == DLE)
                    {
                        i++;                  // the next character is masked
                    }
                    else if (buf[i] == ETX)
                    {
                        // Number of still-escaped bytes between the STX at 0 and the ETX at i.
                        len = i - 1;
                        rgt = new byte[len];
                        pos = 0;
                        break;                // end character detected
                    }
                }
                if (pos < 0) return -2;   // no end character found telegramm not complete

                Array.Copy(buf, 1, rgt, 0, len);           // copy without STX and ETX
                // buf now refers to a new, shorter array holding the unescaped body, and len is
                // its length.
                buf = RemoveDLECorrection(rgt, ref len);          // remove DLE correction
                if (len < 8) return -3;         // telegram not complete
                // The length field is read byte by byte as little-endian. It must equal the body
                // minus its 4 bytes and the checksum byte, for example 4 for a 9-byte reply.
                len1 = Convert.ToInt32(buf[0]) + (Convert.ToInt32(buf[1]) << 8) + (Convert.ToInt32(buf[2]) << 16) + (Convert.ToInt32(buf[3]) << 24);    // calc length
                if (len1 != len - 4 - 1) return -4;     // telegram badly coded
                // Uses the same GetChecksum as MakeCommand, over every byte except the last.
                if (GetChecksum(buf, len - 1) != buf[len - 1]) return -5;   // wrong checksum
                cmdnr = BitConverter.ToInt32(buf, 4);     // get cmd number
                string str;
                uint ret;
                byte[] newbuf;
                int intValue;
                int p0, p1;
                double value, x, y;
                double[] arr = new double[20];
                int dis;
                switch (cmdnr)
                {
                    // Replies to these carry one int32 at offset 8, which is returned as is, and
                    // buf keeps the unescaped body. A body shorter than 12 bytes makes ToInt32
                    // throw, and the outer catch turns that into 0.
                    case RM_CONNECTION_REQUEST:
                    case RM_CONNECTION_OFF:
                    case RM_MODE_REQUEST:
                    case RM_MODE_OFF:
                    case RM_JOB_OPEN:
                    case RM_JOB_SAVE:
                    case RM_LAS_ON:
                    case RM_LAS_OFF:
                    case RM_SELECT_VARIANT:
                    case RM_START_MARKING:
                    case RM_EMERGENCY_STOP:
                    case RM_SET_AUTOMODE_TEMP_TRAFO:
                    case RM_SET_PARTNO:
                    case RM_SET_IO:
                    case RM_SET_COORTRANSFORM:
                    case RM_AUTOMATIK_ON:
                    case RM_AUTOMATIK_OFF:
                    case RM_RQ_RELEASE_RTC:
                    case RM_RQ_ACQUIRE_RTC:
                    case RM_SET_POS:
                    case RM_CHANGE_CONFIG:
                    case RM_SET_GLOBAL_TRAFO:
                    case RM_SET_ACT_SCANHEAD:
                    case RM_CHANGE_MARKING_PARAMETER:
                    case RM_IMPORT_VECTOR_GRAPHIC:
                    case RM_HIDE_PROGRAM_GUI:
                    case RM_SET_POWER_SCALING:
                    case RM_SET_MARKING_PARAMETER_SET:
                    case RM_MOTOR_COMMAND:
                    case RM_SET_VIRTUAL_FIELD_TRAFO:
                    case RM_SET_3DSYSTEM_TRAFO:
                    case RM_SET_2SCANHEAD_TRAFO:
                    case RM_SELECT_CARD:
                    case RM_CONVERT_VECTOR2POINTS:
                    case RM_ACTIVATE_LASER_BEAM:
                    case RM_CLOSE_PROGRAM:
                    case RM_SET_OPTION:
                    case RM_REPLACE_PARAMETER:
                    case RM_STL_SLICING:
                    case RM_SET_CONTROL_NODES_TRAFO:
                        // return int value success
                        return BitConverter.ToInt32(buf, 8);
                    // The version text runs from offset 8 up to the checksum. isHigher105 is set
                    // from it before buf is replaced by the text's UTF-16 bytes.
                    case RM_PROGRAM_VERSION:
                        str = "";
                        GetReturnValues(cmdnr, buf, ref str);
                        isHigher105 = IsVersion106(str);
                        tgr = new byte[2 * str.Length];                       // UTF-16
                        for (i = 0; i < str.Length; i++)                      // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(str[i]), 0, tgr, i * 2, 2);
                        buf = tgr;
                        return 1;
                    // The uint overload reads bytes 8..11, and buf becomes those same four bytes
                    // as one I/O word.
                    case RM_GET_IO:
                        ret = 0;
                        GetReturnValues(cmdnr, buf, ref ret);       // get in/out buffer(s) value uint
                        buf = BitConverter.GetBytes(ret);
                        return 1;
                    // For both codes intValue is overwritten with the int32 at offset 8, so its
                    // starting value never reaches buf.
                    case RM_GET_MOTOR_STATE_COMMAND:
                    case RM_RQ_EXECUTIONNO:
                        intValue = cmdnr;
                        GetReturnValues(cmdnr, buf, ref intValue);       // get int value
                        buf = BitConverter.GetBytes(intValue);
                        return 1;
                    // Status is passed by ref, so the static field itself is updated before its
                    // bytes are copied to buf.
                    case RM_PROGRAM_STATUS:
                        GetReturnValues(cmdnr, buf, ref Status);    // get the status
                        buf = BitConverter.GetBytes(Status);
                        return 1;
                    // A double at offset 8, handed back in buf as 8 bytes.
                    case RM_GET_MARKING_TIME:
                        value = 0;
                        GetReturnValues(cmdnr, buf, ref value);     // get calculation time
                        buf = BitConverter.GetBytes(value);
                        return 1;
                    // GetReturnValues trims trailing NUL chars before the text is re-encoded, so
                    // buf holds just the text.
                    case RM_GET_MARKING_PARAM_SET:
                    case RM_GET_LAYER_NAMES:
                        str = "";
                        GetReturnValues(cmdnr, buf, ref str);       // get string
                        tgr = new byte[2 * str.Length];                       // UTF-16
                        for (i = 0; i < str.Length; i++)                      // UTF-16 coding
                            Array.Copy(BitConverter.GetBytes(str[i]), 0, tgr, i * 2, 2);
                        buf = tgr;
                        return 1;
                    // len is passed as p0, so it receives the int32 at offset 8, and that value is
                    // what this case returns; the overload's own return value of 2 is not used.
                    // The decoded text stays in the local str, and buf keeps the unescaped body,
                    // where the text starts at offset 12.
                    case RM_SET_VAR:
                    case RM_SET_SERIALNO:
                    case RM_SET_MARKING_COUNT:
                    case RM_APPLY_FILLING:
                        str = "";
                        len = 0;
                        GetReturnValues(cmdnr, buf, ref len, ref str); // return in/out buffer(s) and command number in str
                        return len;
                    // Handles two reply shapes. The short one is under 100 bytes, for example 29 =
                    // 8 header + int + two doubles + checksum. It is accepted when the success int
                    // is above 0, and buf becomes 20 bytes: the int, then the double from offset
                    // 12, then the double from offset 20.
                    case RM_GET_HEAD_VALUE:
                    case RM_GET_EXTENDED_HEAD_STATE:
                        p0 = 0;
                        y = 0;
                        x = 0;
                        arr = new double[20];
                        if (buf.Length < 100 && GetReturnValues(cmdnr, buf, ref p0, ref y, ref x) > 0 && p0 > 0)  // get success
                        {
                            newbuf = new byte[20];
                            Array.Copy(BitConverter.GetBytes(p0), 0, newbuf, 0, 4);
                            Array.Copy(BitConverter.GetBytes(y), 0, newbuf, 4, 8);
                            Array.Copy(BitConverter.GetBytes(x), 0, newbuf, 12, 8);
                            buf = newbuf;
                            return 1;
                        }
                        else if (buf.Length == 157 && GetReturnValues(cmdnr, buf, ref p0, ref arr) > 0 && p0 == 1)
                        {
                            // A 157-byte body (8 + 4 + 18 * 8 + 1) is the long form. Only
                            // RM_GET_EXTENDED_HEAD_STATE is decoded in this form, and only with a
                            // success value of exactly 1, giving a 148-byte buf of the int
                            // followed by 18 doubles. Any other shape returns 0 and leaves buf as
                            // the unescaped body.
                            newbuf = new byte[148];
                            Array.Copy(BitConverter.GetBytes(p0), 0, newbuf, 0, 4);
                            for (dis = 0; dis < 18; dis++)
                            {
                                Array.Copy(BitConverter.GetBytes(arr[dis]), 0, newbuf, 4 + dis * 8, 8);
                            }
                            buf = newbuf;
                            return 1;
                        }
                        return 0;
                    // A 25-byte body (8 + 4 + 4 + 8 + 1) holds two ints and a double, kept only
                    // when the first int is 1. Longer bodies are passed back raw from offset 8,
                    // without the checksum. Shorter bodies return 0.
                    case RM_GET_SENSOR_DATA:
                        p0 = 0;
                        p1 = 0;
                        value = 0.0;
                        if (buf.Length == 25)
                        {
                            if (GetReturnValues(cmdnr, buf, ref p0, ref p1, ref value) > 0 && p0 > 0)          // should be two * int + double
                            {
                                newbuf = new byte[2 * 4 + 8];
                                Array.Copy(BitConverter.GetBytes(p0), 0, newbuf, 0, 4);
                                Array.Copy(BitConverter.GetBytes(p1), 0, newbuf, 4, 4);
                                Array.Copy(BitConverter.GetBytes(value), 0, newbuf, 8, 8);
                                buf = newbuf;
                                return 1;
                            }
                        }
                        else if(buf.Length > 25)
                        {
                            if (GetReturnValues(cmdnr, buf, out newbuf) > 0)          // raw sensor data
                            {
                                buf = newbuf;
                                return 1;
                            }
                        }
                        return 0;
                    // For codes not handled here, 0 is returned, with cmdnr already set and buf
                    // holding the unescaped body.
                    default:
                        return 0;
                }
            }catch
            {
                // Any exception, such as an offset read past a short body, also gives 0. Callers
                // therefore see 0 for decode failures and unknown codes alike.
                return 0;
            }
        }

        /// <summary>
        /// Reads an unsigned int32 at offset 8 for RM_PROGRAM_STATUS and RM_GET_IO and returns 1.
        /// For any other code it returns 0 with par unchanged. There is no catch here, so a body
        /// under 12 bytes throws to the caller.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref uint par)
        {
            int len = 0;
            byte[] rgt;

            switch (cmd)
            {
                case RM_PROGRAM_STATUS:
                    rgt = new byte[4];
                    Array.Copy(tg, 8, rgt, 0, 4);
                    par = BitConverter.ToUInt32(rgt, 0);
                    len = 1;
                    break;
                case RM_GET_IO:
                    rgt = new byte[4];
                    Array.Copy(tg, 8, rgt, 0, 4);
                    par = BitConverter.ToUInt32(rgt, 0);
                    len = 1;
                    break;

            }
            return len;
        }

        /// <summary>
        /// Same pattern for RM_RQ_EXECUTIONNO and RM_GET_MOTOR_STATE_COMMAND, read as a signed
        /// int32. Other codes return 0 and leave par as passed in.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref int par)
        {
            int len = 0;
            byte[] rgt;

            switch (cmd)
            {
                case RM_RQ_EXECUTIONNO:
                case RM_GET_MOTOR_STATE_COMMAND:
                    rgt = new byte[4];
                    Array.Copy(tg, 8, rgt, 0, 4);
                    par = BitConverter.ToInt32(rgt, 0);
                    len = 1;
                    break;
            }
            return len;
        }

        /// <summary>
        /// par is cleared first, so an unhandled code returns 0 with an empty string. Text is
        /// decoded as UTF-16LE (Encoding.Unicode) from offset 8 through the byte before the
        /// checksum.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref string par)
        {
            int len = 0;
            par = "";
            if (cmd == RM_PROGRAM_VERSION)
            {
                // The version text keeps any trailing NUL chars; only the marking-parameter and
                // layer-name branch below trims them.
                par = System.Text.Encoding.Unicode.GetString(tg, 8, tg.Length - 9);
                len = 1;
            }
            else if (cmd == RM_GET_IO)
            {
                // Each bit is prepended, so bit 0 ends up rightmost and each byte reads most
                // significant bit first, with tg[9] to the left of tg[8]. Example: tg[8] = 0x05
                // and tg[9] = 0x80 give "Lines: 10000000 00000101". ExtractCommand decodes
                // RM_GET_IO through the uint overload instead of this one.
                for (int i = 0; i < 8; i++)
                {
                    if ((tg[8] & (1 << i)) > 0)
                        par = "1" + par;
                    else
                        par = "0" + par;
                }
                par = " " + par;
                for (int i = 0; i < 8; i++)
                {
                    if ((tg[9] & (1 << i)) > 0)
                        par = "1" + par;
                    else
                        par = "0" + par;
                }
                par = "Lines: " + par;
                len = 1;
            }
            else if (cmd == RM_GET_MARKING_PARAM_SET || cmd == RM_GET_LAYER_NAMES)
            {
                par = System.Text.Encoding.Unicode.GetString(tg, 8, tg.Length - 9);
                // TrimEnd removes only trailing NUL padding; NULs inside the text stay.
                par = par.TrimEnd(new char[] { (char)0 });
                len = 1;
            }
            return len;
        }

        /// <summary>
        /// Reads a double at offset 8 for RM_GET_MARKING_TIME. A body too short for that is caught
        /// and returns 0.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref double par)
        {
            int len = 0;

            try
            {
                if (cmd == RM_GET_MARKING_TIME)
                {
                    byte[] rgt = new byte[8];
                    Array.Copy(tg, 8, rgt, 0, 8);
                    par = BitConverter.ToDouble(rgt, 0);
                    len = 1;
                }
            }catch
            {
                len = 0;
            }
            return len;
        }

        /// <summary>
        /// Head reply layout: the success int at 8 and doubles at 12 and 20. par1 and par2 are
        /// filled even when success is 0 or below, but the return is 1 only when success is above
        /// 0. Errors from a short tg are caught and give 0.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref int success, ref double par1, ref double par2)
        {
            int len = 0;
            try
            {
                if (cmd == RM_GET_HEAD_VALUE || cmd == RM_GET_EXTENDED_HEAD_STATE)
                {
                    byte[] rgt = new byte[4];
                    Array.Copy(tg, 8, rgt, 0, 4);
                    success = BitConverter.ToInt32(rgt, 0);

                    rgt = new byte[8];
                    Array.Copy(tg, 12, rgt, 0, 8);
                    par1 = BitConverter.ToDouble(rgt, 0);
                    Array.Copy(tg, 20, rgt, 0, 8);
                    par2 = BitConverter.ToDouble(rgt, 0);
                    if (success > 0)
                        len = 1;
                }
            }catch
            {
                len = 0;
            }
            return len;
        }

        /// <summary>
        /// Long head reply, for RM_GET_EXTENDED_HEAD_STATE only: success at 8 and 18 doubles from
        /// offset 12. tg therefore needs at least 156 bytes and par at least 18 slots. Returns 1
        /// for any success of 0 or above; ExtractCommand additionally requires exactly 1.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref int success, ref double[] par)
        {
            int len = 0;
            try
            {
                if (cmd == RM_GET_EXTENDED_HEAD_STATE)
                {
                    byte[] rgt = new byte[4];
                    Array.Copy(tg, 8, rgt, 0, 4);
                    success = BitConverter.ToInt32(rgt, 0);

                    rgt = new byte[8];
                    for (int i = 0; i < 18; i++)
                    {
                        Array.Copy(tg, 12 + i * 8, rgt, 0, 8);
                        par[i] = BitConverter.ToDouble(rgt, 0);
                    }
                    if (success >= 0)
                        len = 1;
                }
            }catch
            {
                len = 0;
            }
            return len;
        }

        /// <summary>
        /// Reply to the variable-setting commands: the int32 at 8 goes into p0, then the UTF-16
        /// text from 12 up to the checksum. Returns 2 for these codes; other codes return 0 with p0
        /// unchanged and str empty. There is no catch, so a body shorter than 13 bytes throws.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref int p0, ref string str)
        {
            int len = 0;
            str = "";
            switch (cmd)
            {
                case RM_SET_VAR:
                case RM_SET_SERIALNO:
                case RM_SET_MARKING_COUNT:
                case RM_APPLY_FILLING:
                    p0 = BitConverter.ToInt32(tg, 8);
                    str = System.Text.Encoding.Unicode.GetString(tg, 12, tg.Length - 13);
                    // Splits at NUL and keeps the part before the first one; a reply with no text
                    // gives an empty string.
                    string[] words = str.Split(new char[] { (char)0 });
                    str = words[0];
                    len = 2;
                    break;
            }
            return len;
        }

        /// <summary>
        /// Returns the raw RM_GET_SENSOR_DATA payload. Failures are caught, leaving par null and
        /// the return 0.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, out byte[] par)
        {
            int len = 0;
            par = null;
            try
            {
                if (cmd == RM_GET_SENSOR_DATA)
                {
                    // tg.Length - 9 leaves out the 8 header bytes and the trailing checksum.
                    par = new byte[tg.Length - 8-1];
                    Array.Copy(tg, 8, par, 0, tg.Length - 9);
                    len = 1;
                }
            }catch
            {
                len = 0;
            }
            return len;
        }

        /// <summary>
        /// Short sensor reply: ints at 8 and 12 and a double at 16. All three outputs are written,
        /// but the return is 1 only when p0 is 1. There is no catch, so a body under 24 bytes
        /// throws.
        /// </summary>
        public static int GetReturnValues(int cmd, byte[] tg, ref int p0, ref int p1, ref double value)
        {
            int len = 0;
            if (cmd == RM_GET_SENSOR_DATA)
            {
                p0 = BitConverter.ToInt32(tg, 8);
                p1 = BitConverter.ToInt32(tg, 12);
                value = BitConverter.ToDouble(tg, 16);
                if (p0 == 1)
                    len = 1;
            }
            return len;
        }

        /// <summary>
        /// Reverses DLECorrection over the first len bytes. A DLE is dropped and the byte after it
        /// is copied as data, even if that byte is itself DLE, STX or ETX. len comes back as the
        /// unescaped length. Example: {1, 16, 2, 16, 3} with len 5 gives {1, 2, 3} and len 3, and
        /// {16, 16} gives {16}.
        /// </summary>
        public static byte[] RemoveDLECorrection(byte[] iarr, ref int len)
        {
            int i, j;
            byte[] newarr = new byte[len];

            j = 0;
            for (i = 0; i < len; i++)
            {
                if (iarr[i] == DLE)
                {
                    i++;
                }
                newarr[j] = iarr[i];
                j++;
            }
            byte[] result = new byte[j];
            Array.Copy(newarr, result, j);
            len = j;
            return result;
        }

        /// <summary>
        /// Makes a one-digit checksum, 0..9. It adds the first len bytes, then sums the decimal
        /// digits of that total once and keeps the last digit. Example: a total of 199 gives 1 + 9
        /// + 9 = 19 and so 9; the 9-byte RM_CONNECTION_OFF body totals 6 and gives 6. len 0 gives
        /// 0. MakeCommand and ExtractCommand both call it with the body length minus one.
        /// </summary>
        public static byte GetChecksum(byte[] iarr, int len)
        {
            int i;
            int sum = 0;
            int result = 0;
            for (i = 0; i < len; i++)
                sum = sum + iarr[i];
            // Adds the decimal digits of sum from the lowest up. The loop runs once even for a sum
            // of 0.
            do
            {
                result = result + sum % 10;
                sum /= 10;
            }
            while (sum > 0);
            return (byte)(result % 10);
        }

        public static string LocalIPAddr()
        {
            string lip_addr = "127.0.0.1";
            NetworkInterface[] nifs = NetworkInterface.GetAllNetworkInterfaces();
            string test_addr;
            int count = 0;

            foreach (NetworkInterface net_if in nifs)
            {
                UnicastIPAddressInformationCollection addresses = net_if.GetIPProperties().UnicastAddresses;
                // Interfaces without unicast addresses are skipped and leave isIPv4 and isIPv6
                // untouched.
                if (addresses.Count > 0)
                {
                    isIPv4 = net_if.Supports(NetworkInterfaceComponent.IPv4);
                    isIPv6 = net_if.Supports(NetworkInterfaceComponent.IPv6);
                    test_addr = addresses.ElementAt(0).Address.ToString();
                    if (isIPv4)
                    {
                        if (test_addr.CompareTo("127.0.0.1") != 0)
                        {
                            count++;
                            lip_addr = test_addr;
                        }
                    }
                    if (isIPv6)
                    {
                        if (test_addr.CompareTo("::1") != 0)
                        {
                            count++;
                            lip_addr = test_addr;
                        }
                        else
                            lip_addr = "::1";
                    }
                }
            }
            return lip_addr;
        }

        private static bool IsVersion106(string vers)
        {
            bool ret = false;

            try
            {
                string[] parts_ref = vers.Split(new char[] { '.' });

                // Indexing parts_ref[3] throws when there are fewer than four parts. The empty
                // catch turns that, and any parse error, into false.
                int high = Convert.ToInt32(parts_ref[0]);
                int majver = Convert.ToInt32(parts_ref[1]);
                int version = Convert.ToInt32(parts_ref[2]);
                int minver = Convert.ToInt32(parts_ref[3]);

                if (high > 1 || majver > 0 || version > 5)
                    ret = true;
                else if (version == 5 && minver>7)
                    ret = true;
                else
                    ret = false;
            }
            catch { }
            return ret;
        }

        public static bool IsVersionOrHigher(string pRefVers, string pActVers)
        {
            bool ret = false;

            try
            {
                string[] parts_ref = pRefVers.Split(new char[] {'.'});
                string[] parts_act = pActVers.Split(new char[] {'.'});

                int ref_high = Convert.ToInt32(parts_ref[0]);
                int ref_majver = Convert.ToInt32(parts_ref[1]);
                int ref_version = Convert.ToInt32(parts_ref[2]);
                int ref_minver = Convert.ToInt32(parts_ref[3]);

                int act_high = Convert.ToInt32(parts_act[0]);
                int act_majver = Convert.ToInt32(parts_act[1]);
                int act_version = Convert.ToInt32(parts_act[2]);
                int act_minver = Convert.ToInt32(parts_act[3]);

                if (act_high > ref_high ||                                                              // actual version is Newer
                    (act_high == ref_high && act_majver > ref_majver) ||
                    (act_high == ref_high && act_majver == ref_majver && act_version > ref_version))
                    ret = true;
                else if (act_high == ref_high && act_majver == ref_majver && act_version == ref_version && // all versions are equal
                    act_minver >= Math.Pow(10, parts_act[3].Length - parts_ref[3].Length) * ref_minver)    // and minver is equal or newer
                    ret = true;
                else
                    ret = false;
            }
            catch { }
            return ret;
        }
    }
}
