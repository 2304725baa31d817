/*
 * Settings dialog holding sixteen text boxes split across two group boxes, with labels and three
 * buttons. Its public Source field is set once in the constructor and shared with whatever reads
 * it. CreateParams changes the window class style before the window handle is created.
 */
using System.ComponentModel;
using System.Windows.Forms;

public sealed partial class ConfigForm : Form
{
    public ConfigForm()
    {
        InitializeComponent();
        // Each form's Source has its own marker text, "+" for this one.
        Source = new émetteur("+");
    }

    public émetteur Source;

    private IContainer components	= null;
    /// <summary>
    /// Read when the handle is created, so the added style applies from the window's first
    /// appearance.
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams	createParams	= base.CreateParams;
            // OR-ing in bit 512 keeps any class style bits the base form has already set.
            createParams.ClassStyle |= 512;
            return createParams;
        }
    }
    private Button	button1;
    private TextBox	textBox1;
    private TextBox	textBox2;
    private TextBox	textBox3;
    private TextBox	textBox4;
    private TextBox	textBox5;
    private TextBox	textBox6;
    private TextBox	textBox7;
    private TextBox	textBox8;
    private Label	label1;
    private Label	label2;
    private Label	label3;
    private Label	label4;
    private Button	button2;
    private GroupBox	groupBox1;
    private GroupBox	groupBox2;
    private Label	label5;
    private Label	label6;
    private TextBox	textBox9;
    private TextBox	textBox10;
    private TextBox	textBox11;
    private TextBox	textBox12;
    private TextBox	textBox13;
    private TextBox	textBox14;
    private TextBox	textBox15;
    private TextBox	textBox16;
    private Label	label7;
    private Label	label8;
    private Button	button3;

    /// <summary>
    /// Releases the container's components only when disposing, then lets the base form free its
    /// handle and controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }
}
