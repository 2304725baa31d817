/*
 * Main window of a CAN tool whose fields hold the toolbar, status strip, input boxes, two data
 * grids with their data sets, a background worker and a timer. It keeps references to a
 * device-selection form and a config form. Two nested classes carry received frames: ReceiveState
 * pairs a count with a ReceiveBuffer that wraps an array of native CanObject frames. Dispose
 * releases the designer's component container before the base form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

public sealed partial class CanMainForm : Form
{
    public CanMainForm()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        // Components are released only on an explicit Dispose, not from a finalizer; components
        // stays null when the form has no container-owned components.
        if (disposing && components != null)
            components.Dispose();

        // The base call must still run on both paths so the window handle and child controls are
        // released.
        base.Dispose(disposing);
    }

    /// <summary>
    /// Being readonly, the lock target can't be swapped, so every lock on it keeps using the same
    /// object.
    /// </summary>
    private readonly object	syncRoot	= new object();
    private IContainer	components	= null;
    private Form_Parameter	deviceSelectForm;
    private ConfigForm	configForm;
    private DataSet	dataSet1;
    private DataSet	dataSet2;
    private DataTable	dataTable1;
    private DataTable	dataTable2;
    private ToolStrip	toolStrip;
    private ToolStripButton	toolStripButton1;
    private ImageList	imageList;
    private ToolStripSeparator	toolStripSeparator1;
    private ToolStripButton	toolStripButton2;
    private ToolStripSeparator	toolStripSeparator2;
    private ToolStripButton	toolStripButton3;
    private ToolStripSeparator	toolStripSeparator3;
    private ToolStripButton	toolStripButton4;
    private ToolStripSeparator	toolStripSeparator4;
    private ToolStripButton	toolStripButton5;
    private ToolStripSeparator	toolStripSeparator5;
    private ToolStripButton	toolStripButton6;
    private StatusStrip	statusStrip;
    private ToolStripStatusLabel	statusLabel1;
    public GroupBox	ChannelGroup;
    private GroupBox	groupBox1;
    private Button	button1;
    private Label	label1;
    private Label	label2;
    private TextBox	textBox1;
    private TextBox	textBox2;
    private TextBox	textBox3;
    private TextBox	textBox4;
    private TextBox	textBox5;
    private TextBox	textBox6;
    private TextBox	textBox7;
    private TextBox	textBox8;
    private TextBox	textBox9;
    private TextBox	textBox10;
    private GroupBox	groupBox2;
    private DataGridView	dataGridView1;
    private GroupBox	groupBox3;
    private DataGridView	dataGridView2;
    private BackgroundWorker	backgroundWorker;
    private ToolStripStatusLabel	statusLabel2;
    private Timer	timer;
    private RadioButton	radioButton1;
    private RadioButton	radioButton2;
    private GroupBox	groupBox4;
    private GroupBox	groupBox5;

    /// <summary>
    /// Wrapping the array in a class lets one frame buffer be passed as a single reference object.
    /// </summary>
    private sealed class ReceiveBuffer
    {
        public CanNativeApi.CanObject[]	Frames;
    }

    /// <summary>
    /// Count is kept apart from the array, so it need not equal Frames.Length.
    /// </summary>
    private sealed class ReceiveState
    {
        public int	Count;
        public ReceiveBuffer	Buffer;
    }
}
