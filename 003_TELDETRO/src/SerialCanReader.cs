/*
 * Reads carriage-return-terminated replies from a serial adapter and turns them into Reply values
 * holding space-separated hex bytes. Open, or SwitchGroupIso, must run first, because every other
 * member uses Port. Each Read* method loops on ReadLine and treats a read timeout as an empty
 * line. It stops when lines arrive or when its own timeout, in milliseconds from the call's start,
 * has passed, and on timeout it collects any leftover text with ReadExisting. Results come back as
 * uint codes that GetErrorText turns into text. Replies are time-stamped against referenceTicks,
 * which Open and Flush reset.
 */
using System;
using System.IO.Ports;
using System.Threading;
using EcuCommunication;

public sealed class SerialCanReader
{
    /// <summary>
    /// The base for the millisecond offsets stored in Reply; set by Open and reset by Flush.
    /// </summary>
    private long referenceTicks;

    /// <summary>
    /// Null until Open runs; Close disposes it but leaves the reference set.
    /// </summary>
    public SerialPort Port;

    /// <summary>
    /// Any exception, including one from a null Port, is swallowed here, because an exception
    /// escaping a finalizer would end the process.
    /// </summary>
    ~SerialCanReader()
    {
        try
        {
            Port.Close();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Maps the codes returned by the Read* methods (0, 1, 2, 3, 7 and 9) to text; any other code,
    /// such as 255 from ReadByInterface, gets the default text.
    /// </summary>
    public string GetErrorText(uint code)
    {
        string result = string.Empty;
        switch (code)
        {
            case 0u:
                result = StringTable.lo(-1675293404);
                break;
            case 1u:
                result = StringTable.lo(-1675293216);
                break;
            case 2u:
                result = StringTable.lo(-1675293275);
                break;
            case 3u:
                result = StringTable.lo(-1675296181);
                break;
            case 9u:
                result = StringTable.lo(-1675296136);
                break;
            case 7u:
                result = StringTable.lo(-1675296220);
                break;
            default:
                result = StringTable.lo(-1675296199);
                break;
        }
        return result;
    }

    public void Open(string portName, int baudRate)
    {
        Port = new SerialPort(portName, baudRate);
        Port.Open();
        // Character 13 is carriage return, so ReadLine splits lines on CR and WriteLine ends each
        // command with CR instead of the default line feed.
        char value = Convert.ToChar(13);
        Port.NewLine = Convert.ToString(value);
        // ReadLine throws TimeoutException after 100 ms without a CR; the read loops catch it as
        // an empty line, so they recheck their own timeout about every 100 ms and can overshoot it
        // by that much.
        Port.ReadTimeout = 100;
        referenceTicks = DateTime.Now.Ticks;
    }

    /// <summary>
    /// Moves to another speed group (UsbEtape4): the port left open by the last group is closed
    /// first, so a retry does not open the same port twice, then it is opened at speed.
    /// </summary>
    public void SwitchGroupIso(string port, int speed)
    {
        // Port is still null before the first Open, and after Close it is disposed, so IsOpen is
        // false and Close is not called twice.
        if (Port != null && Port.IsOpen)
        {
            Close();
        }
        Open(port, speed);
    }

    public void Close()
    {
        // Port keeps pointing at the disposed object afterwards, so Open must run before any
        // further read or write.
        Port.Close();
        Port.Dispose();
    }

    public void WriteLine(string text)
    {
        Port.WriteLine(text);
    }

    /// <summary>
    /// Returns whatever is buffered now, possibly an empty string, without waiting.
    /// </summary>
    public string ReadAvailable()
    {
        return Port.ReadExisting();
    }

    /// <summary>
    /// count works both ways: it carries the number of lines wanted in and the number actually
    /// stored out. frames always has eight slots, each preset to an empty Reply. Returns 7 when
    /// count is zero. Returns 2 or 3 when lines run short, 2 if the leftover text holds the marker.
    /// Returns 0 when the marker follows the last line and 1 when it never arrives in time.
    /// </summary>
    public uint ReadFrames(out Reply[] frames, ref uint count, uint timeout)
    {
        // Ticks are 100 ns units, so dividing a tick difference by 10000 gives milliseconds.
        long startTicks = DateTime.Now.Ticks;
        string text = string.Empty;
        uint sinceReset;
        uint elapsed;
        uint received = 0u;
        uint result;
        frames = new Reply[8];
        for (int i = 0; i < 8; i++)
        {
            frames[i] = new Reply(string.Empty, 0u);
        }
        if (count < 1)
        {
            count = 0u;
            return 7u;
        }
        while (true)
        {
            text = string.Empty;
            try
            {
                text = Port.ReadLine();
            }
            catch
            {
            }
            long nowTicks = DateTime.Now.Ticks;
            // Milliseconds since Open or the last Flush, stored as each Reply's time stamp; the
            // uint cast wraps after about 49.7 days.
            sinceReset = (uint)((nowTicks - referenceTicks) / 10000);
            // The cast applies to the tick difference before the division, so elapsed is correct
            // only while the call lasts under about 429 s (2^32 ticks); the same holds in every
            // method below.
            elapsed = (uint)(nowTicks - startTicks) / 10000u;
            if (text == string.Empty)
            {
                // Using <= means a timeout of 0 still allows one more 100 ms ReadLine attempt.
                if (elapsed <= timeout)
                {
                    continue;
                }
                // The caller learns how many lines were stored before time ran out.
                count = received;
                text = string.Empty;
                try
                {
                    text = Port.ReadExisting();
                }
                catch
                {
                }
                if (text.Contains(StringTable.lo(-1675296043)))
                {
                    result = 2u;
                }
                else
                {
                    result = 3u;
                }
                return result;
            }
            // CR, LF and '>' are blanked and the line trimmed, so "41 0C>" is stored as "41 0C".
            text = text.Replace('\r', ' ');
            text = text.Replace('\n', ' ');
            text = text.Replace('>', ' ');
            text = text.Trim();
            // frames has only eight slots, so a count above 8 throws IndexOutOfRangeException when
            // the ninth line arrives.
            frames[received] = new Reply(text, sinceReset);
            received++;
            if (received == count)
            {
                break;
            }
        }
        // The marker wait shares the deadline measured from the call's start, and the do-while
        // checks for the marker at least once even if that deadline has already passed.
        do
        {
            text = string.Empty;
            try
            {
                text = Port.ReadExisting();
            }
            catch
            {
            }
            long nowTicks = DateTime.Now.Ticks;
            elapsed = (uint)(nowTicks - startTicks) / 10000u;
            // Each chunk from ReadExisting is checked on its own.
            if (text.Contains(StringTable.lo(-1675296043)))
            {
                result = 0u;
                count = received;
                return result;
            }
        }
        while (elapsed < timeout);
        result = 1u;
        count = received;
        return result;
    }

    /// <summary>
    /// Reads one line and returns 7 on timeout, the leftover text as the reply. A line without the
    /// separator is split into two-character groups, so "7E0341" becomes "7E", "03" and "41" joined
    /// by it. With an odd length the last character is dropped. A one-character line throws inside
    /// Substring and returns 7.
    /// </summary>
    public uint ReadResponse(out Reply response, uint timeout)
    {
        long startTicks = DateTime.Now.Ticks;
        string text = string.Empty;
        string spaced = string.Empty;
        response = new Reply(string.Empty, 0u);
        while (true)
        {
            text = string.Empty;
            try
            {
                // Trimming here makes a line of blanks count as empty, so it is waited past like a
                // timeout.
                text = Port.ReadLine().Trim();
            }
            catch
            {
            }
            long nowTicks = DateTime.Now.Ticks;
            uint elapsed = (uint)(nowTicks - startTicks) / 10000u;
            if (text == string.Empty)
            {
                if (elapsed <= timeout)
                {
                    continue;
                }
                try
                {
                    text = Port.ReadExisting().Trim();
                }
                catch
                {
                }
                // On timeout the reply holds whatever leftover text was buffered, trimmed.
                response.text = text;
                return 7u;
            }
            break;
        }
        text = text.Replace('\r', ' ');
        text = text.Trim();
        // A line that already contains the separator is returned as it is, apart from the CR
        // removal and trimming.
        if (!text.Contains(StringTable.lo(-1675255690)))
        {
            try
            {
                spaced = text.Substring(0, 2);
                int pairCount = (text.Length - 2) / 2;
                for (int i = 0; i < pairCount; i++)
                {
                    // Pair i starts at offset 2 + 2i, so "7E0341" takes "03" at offset 2 and "41"
                    // at offset 4.
                    spaced = spaced + StringTable.lo(-1675255690) + text.Substring(2 + 2 * i, 2);
                }
                spaced = spaced.Trim();
            }
            catch
            {
                // On failure the partly built grouping is logged and the raw, ungrouped line is
                // returned.
                AppState.AppendLog(StringTable.lo(-1675296035) + spaced, false);
                response.text = text;
                return 7u;
            }
            AppState.AppendLog(StringTable.lo(-1675296124) + spaced, true);
            text = spaced;
        }
        response.text = text;
        return 0u;
    }

    /// <summary>
    /// Chooses between two reply formats by adapter. MPM_COM_Usb and BTM_Bluetooth send one frame
    /// per line, with an identifier, a frame-control byte and data bytes; these are joined with the
    /// ISO 15765-2 single, first and consecutive frame rules. Every other adapter sends a
    /// three-character header that holds a byte count, then numbered lines. Returns 0 with the
    /// bytes in response.text, 7 or 9 on failure, and 255 in one timeout case.
    /// </summary>
    public uint ReadByInterface(out Reply response, uint timeout, Interface adapter)
    {
        int totalLength = 0;
        int receivedLength = 0;
        DateTime now = DateTime.Now;
        long startTicks = now.Ticks;
        string text = string.Empty;
        string spaced = string.Empty;
        uint result = 7u;
        response = new Reply(string.Empty, 0u);
        if (adapter == Interface.MPM_COM_Usb || adapter == Interface.BTM_Bluetooth)
        {
            // Counts the lines read, only for the log and console output.
            int lineNumber = 0;
            while (true)
            {
                text = string.Empty;
                try
                {
                    text = Port.ReadLine().Trim();
                }
                catch
                {
                }
                now = DateTime.Now;
                long nowTicks = now.Ticks;
                uint elapsed = (uint)(nowTicks - startTicks) / 10000u;
                if (text == string.Empty)
                {
                    if (elapsed <= timeout)
                    {
                        continue;
                    }
                    try
                    {
                        text = Port.ReadExisting();
                    }
                    catch
                    {
                    }
                    // A timeout in this branch returns 9, not 7, and text keeps the bytes
                    // collected so far, untrimmed.
                    return 9u;
                }
                AppState.AppendLog(StringTable.lo(-1675296101) + lineNumber.ToString() + StringTable.lo(-1675260974) + text, true);
                Console.WriteLine(StringTable.lo(-1675296070) + lineNumber.ToString() + StringTable.lo(-1675260974) + text);
                lineNumber++;
                char[] separator = new char[1]
                {
                    ' '
                };
                string[] parts = text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                // A line without spaces is regrouped: the first three characters become the
                // identifier and the rest are taken in pairs, so "7E80641" becomes "7E8", "06" and
                // "41", since (7 - 3) / 2 = 2 pairs.
                if (parts.Length == 1)
                {
                    try
                    {
                        spaced = text.Substring(0, 3);
                        int pairCount = (text.Length - 3) / 2;
                        for (int i = 0; i < pairCount; i++)
                        {
                            spaced = spaced + StringTable.lo(-1675255690) + text.Substring(3 + 2 * i, 2);
                        }
                        spaced = spaced.Trim();
                    }
                    catch
                    {
                        AppState.AppendLog(StringTable.lo(-1675296035) + spaced, false);
                        // A line too short to regroup ends the call with code 7 and the bytes
                        // gathered from earlier lines.
                        response.text = response.text.Trim();
                        return 7u;
                    }
                    AppState.AppendLog(StringTable.lo(-1675296124) + spaced, true);
                    parts = spaced.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                }
                // The identifier token must be at least three characters long.
                if (parts[0].Length < 3)
                {
                    response.text = response.text.Trim();
                    return 7u;
                }
                // parts[1] and the data tokens are indexed outside any try, so a line with fewer
                // tokens than its frame-control byte implies throws IndexOutOfRangeException out
                // of the method.
                int frameControl = AppState.ParseHexByte(parts[1]);
                switch (frameControl & 0xF0)
                {
                    case 0:
                        {
                            // A single frame carries its byte count in the low nibble: "7E8 03 41
                            // 0C 1A" appends three bytes and returns "41 0C 1A".
                            int length = frameControl & 0xF;
                            for (int i = 0; i < length; i++)
                            {
                                response.text = response.text + parts[2 + i] + StringTable.lo(-1675255690);
                            }
                            response.text = response.text.Trim();
                            return 0u;
                        }
                    case 16:
                        {
                            // Only parts[2] is read as the total length, and the first frame
                            // carries six data bytes in parts[3] to parts[8]; for example, "7E8 10
                            // 14 ..." sets a total of 0x14 = 20.
                            totalLength = AppState.ParseHexByte(parts[2]);
                            for (int i = 0; i < 6; i++)
                            {
                                response.text = response.text + parts[3 + i] + StringTable.lo(-1675255690);
                            }
                            receivedLength = 6;
                            // The next line is read against the same deadline, measured from the
                            // call's start.
                            continue;
                        }
                    case 32:
                        {
                            // Each consecutive frame adds up to seven bytes and stops at the
                            // total; a total of 20 completes after 6 + 7 + 7 bytes, two lines
                            // after the first frame.
                            int i = 0;
                            do
                            {
                                receivedLength++;
                                response.text = response.text + parts[2 + i] + StringTable.lo(-1675255690);
                                i++;
                            }
                            while (i < 7 && receivedLength != totalLength);
                            if (receivedLength == totalLength)
                            {
                                response.text = response.text.Trim();
                                return 0u;
                            }
                            continue;
                        }
                    // Frame-control nibbles other than 0, 1 and 2 end the call with code 7.
                    default:
                        {
                            response.text = response.text.Trim();
                            return 7u;
                        }
                }
            }
        }
        while (true)
        {
            text = string.Empty;
            try
            {
                text = Port.ReadLine();
                // '>' is blanked before trimming, so a header followed by '>' still measures three
                // characters.
                text = text.Replace('>', ' ').Trim();
            }
            catch
            {
            }
            now = DateTime.Now;
            long nowTicks = now.Ticks;
            uint elapsed = (uint)(nowTicks - startTicks) / 10000u;
            if (text == string.Empty)
            {
                if (elapsed <= timeout)
                {
                    continue;
                }
                try
                {
                    text = Port.ReadExisting();
                }
                catch
                {
                }
                response.text = text;
                result = 7u;
                AppState.AppendLog(StringTable.lo(-1675295910), false);
                return result;
            }
            break;
        }
        // Any line that is not exactly three characters is taken as a complete reply and returned
        // with code 0.
        if (text.Length != 3)
        {
            response.text = text;
            result = 0u;
            AppState.AppendLog(StringTable.lo(-1675295895), false);
            return result;
        }
        text = text.Replace('\r', ' ');
        text = text.Trim();
        // Characters 1 and 2 give the byte count in hex and character 0 is not checked, so "014"
        // gives 0x14 = 20.
        int byteCount = AppState.ParseHexByte(text.Substring(1, 2));
        if (byteCount < 7)
        {
            response.text = text;
            result = 7u;
            AppState.AppendLog(StringTable.lo(-1675295880), false);
            return result;
        }
        // The first numbered line holds six bytes and each later line seven. Thus 20 gives (20 -
        // 6) / 7 = 2 full lines, remainder 0, and 3 lines; 16 gives 1 full line, remainder 3, and
        // 3 lines; 7 gives 0 full lines, remainder 1, and 2 lines.
        int fullLines = (byteCount - 6) / 7;
        int remainder = byteCount - 6 - 7 * fullLines;
        int lineCount = 1 + fullLines + Convert.ToInt32(remainder > 0);
        string[] lines = new string[lineCount];
        int lineIndex = 0;
        // The header is kept at the front, so a timeout returns it together with the lines read so
        // far.
        response.text = text;
        while (true)
        {
            text = string.Empty;
            try
            {
                text = Port.ReadLine();
            }
            catch
            {
            }
            now = DateTime.Now;
            long nowTicks = now.Ticks;
            uint elapsed = (uint)(nowTicks - startTicks) / 10000u;
            if (text == string.Empty)
            {
                if (elapsed <= timeout)
                {
                    continue;
                }
                try
                {
                    text = Port.ReadExisting();
                }
                catch
                {
                }
                response.text += text;
                // On timeout the result is 255 when the collected text passes HasFrameHeader, and
                // 7 otherwise.
                result = (HasFrameHeader(response.text) ? 255u : 7u);
                AppState.AppendLog(StringTable.lo(-1675295993), false);
                return result;
            }
            // Lines are stored untrimmed; the loop below trims them and checks their prefixes.
            lines[lineIndex] = text;
            response.text += text;
            lineIndex++;
            if (lineIndex >= lineCount)
            {
                break;
            }
        }
        // The header line gathered above is dropped, and text is rebuilt from the numbered lines
        // only.
        response.text = string.Empty;
        string line = string.Empty;
        for (int index = 0; index < lineCount; index++)
        {
            line = lines[index];
            Console.WriteLine(StringTable.lo(-1675295978) + line);
            line = line.Replace('\r', ' ');
            line = line.Trim();
            // Each line must start with its zero-based index followed by the same mark used in the
            // log text above. That prefix is stripped; from index ten on it has one more digit.
            string expectedPrefix = index.ToString() + StringTable.lo(-1675260974);
            if (!line.StartsWith(expectedPrefix, StringComparison.Ordinal))
            {
                Console.WriteLine(StringTable.lo(-1675295949));
                result = 7u;
                AppState.AppendLog(StringTable.lo(-1675295781), false);
                return result;
            }
            // Only the part after the prefix is appended, with no separator between lines.
            response.text += line.Substring(expectedPrefix.Length);
        }
        response.text = response.text.Trim();
        AppState.AppendLog(StringTable.lo(-1675295766), false);
        return 0u;
    }

    /// <summary>
    /// Returns true only when text splits on spaces into at least seven tokens whose first token is
    /// five characters long and contains the marker; any exception gives false.
    /// </summary>
    private bool HasFrameHeader(string text)
    {
        try
        {
            StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries;
            char[] separator = new char[1]
            {
                ' '
            };
            string[] parts = text.Split(separator, options);
            if (parts.Length < 7)
            {
                return false;
            }
            if (parts[0].Length != 5 || !parts[0].Contains(StringTable.lo(-1675295751)))
            {
                return false;
            }
            AppState.AppendLog(StringTable.lo(-1675295870), true);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Reads a byte-count header line and then numbered lines, like the second mode of
    /// ReadByInterface, but the raw header line must be exactly four characters and is trimmed only
    /// afterwards. It writes no log entries and returns only 0 or 7.
    /// </summary>
    public uint ReadFrameResponse(out Reply response, uint timeout)
    {
        long startTicks = DateTime.Now.Ticks;
        string text = string.Empty;
        response = new Reply(string.Empty, 0u);
        while (true)
        {
            text = string.Empty;
            try
            {
                text = Port.ReadLine();
            }
            catch
            {
            }
            long nowTicks = DateTime.Now.Ticks;
            uint elapsed = (uint)(nowTicks - startTicks) / 10000u;
            if (text == string.Empty)
            {
                if (elapsed <= timeout)
                {
                    continue;
                }
                try
                {
                    text = Port.ReadExisting();
                }
                catch
                {
                }
                response.text = text;
                return 7u;
            }
            break;
        }
        // The length is checked before trimming, so the four characters include any blanks around
        // the count.
        if (text.Length != 4)
        {
            response.text = text;
            return 7u;
        }
        text = text.Replace('\r', ' ');
        text = text.Trim();
        // Characters 1 and 2 are read after trimming; for example, a count of 0x0D = 13 gives (13
        // - 6) / 7 = 1 full line, remainder 0, and 2 lines.
        int byteCount = AppState.ParseHexByte(text.Substring(1, 2));
        if (byteCount < 7)
        {
            response.text = text;
            return 7u;
        }
        int fullLines = (byteCount - 6) / 7;
        int remainder = byteCount - 6 - 7 * fullLines;
        int lineCount = 1 + fullLines + Convert.ToInt32(remainder > 0);
        string[] lines = new string[lineCount];
        int lineIndex = 0;
        response.text = text;
        while (true)
        {
            text = string.Empty;
            try
            {
                text = Port.ReadLine();
            }
            catch
            {
            }
            long nowTicks = DateTime.Now.Ticks;
            uint elapsed = (uint)(nowTicks - startTicks) / 10000u;
            if (text == string.Empty)
            {
                if (elapsed <= timeout)
                {
                    continue;
                }
                try
                {
                    text = Port.ReadExisting();
                }
                catch
                {
                }
                // A timeout returns 7 with the header and the raw lines gathered so far.
                response.text += text;
                return 7u;
            }
            lines[lineIndex] = text;
            response.text += text;
            lineIndex++;
            if (lineIndex >= lineCount)
            {
                break;
            }
        }
        // As in ReadByInterface, the result is rebuilt from the prefixed lines, and each line must
        // start with its index and the mark.
        response.text = string.Empty;
        string line = string.Empty;
        for (int i = 0; i < lineCount; i++)
        {
            line = lines[i];
            Console.WriteLine(StringTable.lo(-1675295978) + line);
            line = line.Replace('\r', ' ');
            line = line.Trim();
            string expectedPrefix = i.ToString() + StringTable.lo(-1675260974);
            if (!line.StartsWith(expectedPrefix, StringComparison.Ordinal))
            {
                Console.WriteLine(StringTable.lo(-1675295949));
                return 7u;
            }
            response.text += line.Substring(expectedPrefix.Length);
        }
        response.text = response.text.Trim();
        return 0u;
    }

    /// <summary>
    /// Reads one frame line of identifier, frame-control byte and data bytes. A single frame
    /// returns at once, and a first frame keeps reading consecutive lines until the total length is
    /// reached. response.offset holds the milliseconds since Open or Flush when the last line
    /// arrived. Returns 0 on success, 9 on timeout and 7 for a line with fewer than two tokens.
    /// </summary>
    public uint ReadCommandResponse(out Reply response, uint timeout)
    {
        long startTicks = DateTime.Now.Ticks;
        string text = string.Empty;
        response = new Reply(string.Empty, 0u);
        uint sinceReset;
        uint elapsed;
        while (true)
        {
            text = string.Empty;
            try
            {
                text = Port.ReadLine();
            }
            catch
            {
            }
            long nowTicks = DateTime.Now.Ticks;
            sinceReset = (uint)((nowTicks - referenceTicks) / 10000);
            elapsed = (uint)(nowTicks - startTicks) / 10000u;
            if (text == string.Empty)
            {
                if (elapsed <= timeout)
                {
                    continue;
                }
                // The timeout reply text comes from the string table and carries the time stamp;
                // the result is 9.
                text = StringTable.lo(-1675295821);
                response.text = text;
                response.offset = sinceReset;
                return 9u;
            }
            break;
        }
        text = text.Replace('\r', ' ');
        text = text.Trim();
        StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries;
        string[] separator = new string[1]
        {
            " "
        };
        string[] parts = text.Trim().Split(separator, options);
        // With fewer than two tokens the reply gets a fixed text and offset stays 0.
        if (parts.Length < 2)
        {
            text = StringTable.lo(-1675296695);
            response.text = text;
            return 7u;
        }
        int frameControl = AppState.ParseHexByte(parts[1]);
        switch (frameControl & 0xF0)
        {
            case 0:
                {
                    response.offset = sinceReset;
                    // Here frameControl is below 16, so it is the byte count itself: "7E8 02 41
                    // 00" appends parts[2] and parts[3].
                    for (int j = 2; j < 2 + frameControl; j++)
                    {
                        response.text = response.text + parts[j] + StringTable.lo(-1675255690);
                    }
                    response.text = response.text.Trim();
                    return 0u;
                }
            case 16:
                {
                    response.offset = sinceReset;
                    // The total length comes from parts[2], and the six data bytes from parts[3]
                    // to parts[8], so receivedLength starts at 6.
                    int totalLength = AppState.ParseHexByte(parts[2]);
                    int receivedLength = 6;
                    for (int i = 3; i < 9; i++)
                    {
                        response.text = response.text + parts[i] + StringTable.lo(-1675255690);
                    }
                    while (true)
                    {
                        text = string.Empty;
                        try
                        {
                            text = Port.ReadLine();
                        }
                        catch
                        {
                        }
                        long nowTicks = DateTime.Now.Ticks;
                        sinceReset = (uint)((nowTicks - referenceTicks) / 10000);
                        elapsed = (uint)(nowTicks - startTicks) / 10000u;
                        if (text == string.Empty)
                        {
                            if (elapsed <= timeout)
                            {
                                continue;
                            }
                            // A timeout mid-message returns 9 and leaves the partial bytes in
                            // text, untrimmed.
                            return 9u;
                        }
                        // The frame-control token of a consecutive line is not checked; data is
                        // read from parts[2] on, up to seven bytes.
                        parts = text.Trim().Split(separator, options);
                        for (int k = 0; k < 7; k++)
                        {
                            response.text = response.text + parts[k + 2] + StringTable.lo(-1675255690);
                            receivedLength++;
                            // The inner break stops mid-line at the total, and the check after the
                            // loop then ends the outer loop.
                            if (receivedLength == totalLength)
                            {
                                break;
                            }
                        }
                        if (receivedLength == totalLength)
                        {
                            break;
                        }
                    }
                    // The offset is taken from the line that completed the message.
                    response.offset = sinceReset;
                    response.text = response.text.Trim();
                    return 0u;
                }
            // Any other frame-control nibble returns 0 with an empty text.
            default:
                response.text = response.text.Trim();
                return 0u;
        }
    }

    public void Flush()
    {
        // Waits half a second so late bytes arrive, then discards everything buffered; exceptions,
        // such as from a closed port, are swallowed.
        Thread.Sleep(500);
        try
        {
            Port.ReadExisting();
        }
        catch
        {
        }
        // Later offsets count from this point.
        referenceTicks = DateTime.Now.Ticks;
    }
}
