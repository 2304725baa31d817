using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using EcuCommunication;
using Microsoft.Win32;
using TELDETRO;
using Xunit;

/// <summary>
/// The adapter layer as the pages use it (AppState over SerialCanReader) on the serial adapter's
/// stand-in, SerialCanReader's reassembly of replies written to it line by line (a numbered line
/// carries the hidden mark, which only the test can write), the licence flag UsbEtape4 reads, and
/// the camera calibration's command line.
/// </summary>
public class AdapterTests : IDisposable
{
    readonly string link = Path.Combine(Path.GetTempPath(), "teldetro-stn-" + Guid.NewGuid().ToString("N"));
    Process adapter;

    void StartAdapter()
    {
        string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        adapter = Process.Start(new ProcessStartInfo("python3", Path.Combine(root, "stubs/stn_responder.py") + " " + link) { UseShellExecute = false });
        for (int i = 0; i < 400 && !File.Exists(link); i++)
            Thread.Sleep(50);
        Thread.Sleep(300);
    }

    public void Dispose()
    {
        try { AppState.Device.Close(); } catch { }
        AppState.Device = new SerialCanReader();
        if (adapter != null && !adapter.HasExited)
            adapter.Kill();
        File.Delete(link);
    }

    [Theory]
    [InlineData(Interface.STN_Usb_16_bits)]
    [InlineData(Interface.MPM_COM_Usb)]
    public void An_ECU_request_reads_back_its_answer_not_the_echo(Interface adapter)
    {
        StartAdapter();
        AppState.SelectedInterface = adapter;
        AppState.AdapterPort = link;
        AppState.BaudRate = 38400;
        // As a page does before its exchanges: addressed to the BSI of the sample model.
        AppState.InitDiagMode("752", string.Empty);
        AppState.ResetInterface();
        AppState.SendCommand("21 80");
        Reply reply;
        Assert.Equal(0u, AppState.ReadResponseFrame(out reply, 1000u));
        // The bytes are the BSI's positive answer; MPM COM's reassembly joins them with a hidden string.
        Assert.Equal(new[] { "61", "80" }, reply.text.Split(new[] { " ", StringTable.lo(-1675255690) }, StringSplitOptions.RemoveEmptyEntries));
        // Nothing more was asked: the read gives up with 7 (9 on MPM COM) once its timeout has run out.
        Assert.NotEqual(0u, AppState.ReadResponseFrame(out reply, 300u));
    }

    [DllImport("libc")] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc")] static extern int close(int fd);

    /// <summary>
    /// Gives read, on a SerialCanReader opened on a pseudo-terminal, the lines an adapter sends,
    /// and returns read's text split into its bytes.
    /// </summary>
    static string[] ReadReply(string lines, Func<SerialCanReader, Reply> read)
    {
        int master = posix_openpt(0x102);   // O_RDWR | O_NOCTTY
        grantpt(master);
        unlockpt(master);
        SerialCanReader reader = new SerialCanReader();
        try
        {
            reader.Open(Marshal.PtrToStringAnsi(ptsname(master)), 38400);
            byte[] bytes = Encoding.ASCII.GetBytes(lines + "\r");
            write(master, bytes, (IntPtr)bytes.Length);
            return read(reader).text.Split(new[] { " ", StringTable.lo(-1675255690) }, StringSplitOptions.RemoveEmptyEntries);
        }
        finally
        {
            reader.Close();
            close(master);
        }
    }

    [Theory]
    [InlineData("7E8 03 41 0D 20", "41 0D 20")]
    [InlineData("7E8 10 08 62 F1 90 41 42 43\r7E8 21 44 45", "62 F1 90 41 42 43 44 45")]
    public void A_command_response_keeps_every_data_byte(string lines, string bytes)
    {
        Assert.Equal(bytes.Split(' '), ReadReply(lines, r =>
        {
            Reply reply;
            Assert.Equal(0u, r.ReadCommandResponse(out reply, 1000u));
            return reply;
        }));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void A_reply_of_eleven_numbered_lines_is_read_whole(bool byInterface)
    {
        // 70 bytes (0x46), line feeds on: 6 on line 0, 7 on each of lines 1 to 9, 1 on line 10.
        string[] bytes = Enumerable.Range(1, 70).Select(b => b.ToString("X2")).ToArray();
        string lines = "\n046";
        for (int line = 0; line <= 10; line++)
            lines += "\r\n" + line + StringTable.lo(-1675260974) + " " + string.Join(" ", bytes.Skip(line == 0 ? 0 : 7 * line - 1).Take(line == 0 ? 6 : 7));
        Assert.Equal(bytes, ReadReply(lines, r =>
        {
            Reply reply;
            Assert.Equal(0u, byInterface ? r.ReadByInterface(out reply, 1000u, Interface.STN_Usb_16_bits) : r.ReadFrameResponse(out reply, 1000u));
            return reply;
        }));
    }

    [Fact]
    public void An_OBD_request_goes_through_the_J2534_adapter()
    {
        AppState.SelectedInterface = Interface.GODIAG_J2534;
        AppState.InitDiagMode("7E0", "7E8");
        AppState.ResetInterface();
        AppState.SendCommand("01 0D");
        Reply reply;
        Assert.Equal(0u, AppState.ReadResponseFrame(out reply, 1000u));
        Assert.StartsWith("41 0D ", reply.text);
    }

    [Fact]
    public void Without_car_check_nor_registration_the_gate_stays_closed()
    {
        AppState.IsSlowLink = false;
        AppState.UseLongWait = false;
        // What Registration writes each time it opens.
        Registry.CurrentUser.CreateSubKey("Software\\Bridelix").SetValue("HKLM_Bridelix_MODE", "NO");
        Assert.False(AppState.IsLogging);
        AppState.UseLongWait = true;
        Assert.True(AppState.IsLogging);
        AppState.UseLongWait = false;
    }

    [Fact]
    public void Camera_arguments_follow_the_monitor_numbering()
    {
        AppState.BaudRate = 38400;
        AppState.SelectedInterface = Interface.STN_Usb_16_bits;
        Assert.Equal("38400 6 4", LanguageStrings.CameraArguments);
        // The monitor has no BTM_Bluetooth: it is started as MPM_COM_Bluetooth.
        AppState.SelectedInterface = Interface.BTM_Bluetooth;
        Assert.Equal("38400 6 7", LanguageStrings.CameraArguments);
    }
}
