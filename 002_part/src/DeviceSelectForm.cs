using System.ComponentModel;
using System.Windows.Forms;

public sealed partial class DeviceSelectForm : Form
{
    public DeviceSelectForm()
    {
        ft();
        // The "-" marker tells this form's Source apart from ConfigForm's "+".
        Source = new MessageSource("-");
    }

    protected override void Dispose(bool disposing)
    {
        bool	flag	= disposing && components != null;
        if (flag)
            components.Dispose();

        base.Dispose(disposing);
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams	createParams	= base.CreateParams;
            // Same CS_NOCLOSE style as ConfigForm, so the form cannot be closed from its title
            // bar.
            createParams.ClassStyle |= 512;
            return createParams;
        }
    }

    public MessageSource	Source;
    private IContainer	components	= null;
    private GroupBox	groupBox1;
    private PictureBox	pictureBox1;
    private Label	label1;
    private ComboBox	comboBox1;
    private Button	button1;
    private Label	label2;
}
