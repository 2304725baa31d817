using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EcuCommunication;
using Microsoft.Win32;
using TELDETRO;
using Xunit;

/// <summary>
/// The adapter layer as the pages use it (AppState over SerialCanReader) on the serial adapter's
/// stand-in, the licence flag UsbEtape4 reads, and the camera calibration's command line.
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
        AppState.TempFolder = link;
        AppState.DefaultBaudRate = 38400;
        // As a page does before its exchanges: addressed to the BSI of the sample model.
        AppState.InitDiagMode("752", string.Empty);
        AppState.ResetInterface();
        AppState.SendCommand("21 80");
        Bookmark reply;
        Assert.Equal(0u, AppState.ReadResponseFrame(out reply, 1000u));
        // The bytes are the BSI's positive answer; MPM COM's reassembly joins them with a hidden string.
        Assert.Equal(new[] { "61", "80" }, reply.title.Split(new[] { " ", StringTable.lo(-1675255690) }, StringSplitOptions.RemoveEmptyEntries));
        // Nothing more was asked: the read gives up with 7 (9 on MPM COM) once its timeout has run out.
        Assert.NotEqual(0u, AppState.ReadResponseFrame(out reply, 300u));
    }

    [Fact]
    public void An_OBD_request_goes_through_the_J2534_adapter()
    {
        AppState.SelectedInterface = Interface.GODIAG_J2534;
        AppState.InitDiagMode("7E0", "7E8");
        AppState.ResetInterface();
        AppState.SendCommand("01 0D");
        Bookmark reply;
        Assert.Equal(0u, AppState.ReadResponseFrame(out reply, 1000u));
        Assert.StartsWith("41 0D ", reply.title);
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
        AppState.DefaultBaudRate = 38400;
        AppState.SelectedInterface = Interface.STN_Usb_16_bits;
        Assert.Equal("38400 6 4", LanguageStrings.camera_天);
        // The monitor has no BTM_Bluetooth: it is started as MPM_COM_Bluetooth.
        AppState.SelectedInterface = Interface.BTM_Bluetooth;
        Assert.Equal("38400 6 7", LanguageStrings.camera_天);
    }
}
