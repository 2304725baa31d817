using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class MessageDialog : Form
{
    /// <summary>
    /// Font and ForeColor come from the system message-box theme.
    /// </summary>
    public MessageDialog(string caption)
    {
        Font = SystemFonts.MessageBoxFont;
        ForeColor = SystemColors.WindowText;
        bn();
        // Assigned after bn() so the caller's caption is the one the window keeps.
        Text = caption;
    }

    protected override void Dispose(bool disposing)
    {
        bool	flag	= disposing && components != null;
        if (flag)
            components.Dispose();

        base.Dispose(disposing);
    }

    private IContainer	components	= null;
    private PictureBox	iconPictureBox;
    private TableLayoutPanel	layoutPanel;
    private Label	label1;
    private Label	label2;
    private CheckBox	checkBox1;
    private Button	button1;
    private Button	button2;
}
