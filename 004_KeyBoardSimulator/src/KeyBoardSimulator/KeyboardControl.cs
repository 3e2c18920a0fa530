/*
 * Builds a WinForms on-screen keyboard of 65 MyButton keys, five rows of thirteen, whose clicks
 * insert their caption into textBox1 at the caret, replacing any selection. The constructor
 * creates the controls, then SetupTabOrder files each key into arrays by the number in its Name,
 * and the message filter is registered last. Arrow keys and Tab move focus by index arithmetic on
 * m_allButtons, and HandleRPG does the same after four steps in one direction. The buttons under
 * the text box edit the caret and selection. TextChanged keeps m_enteredText equal to the box's
 * text for TextEntry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace KeyBoardSimulator
{
	/// <summary>
	/// On-screen keyboard control.
	/// </summary>
	public class KeyBoardControl : System.Windows.Forms.UserControl
    {
        #region Button Variables

        /// <summary>
        /// The number in each key's name, minus one, is its index in m_allButtons; SetupTabOrder
        /// and the On_Move_* methods parse it from Name, so renaming a key changes where it sits in
        /// navigation.
        /// </summary>
        private MyButton b1;
        private MyButton b2;
        private MyButton b3;
        private MyButton b4;
        private MyButton b5;
        private MyButton b6;
        private MyButton b7;
        private MyButton b8;
        private MyButton b9;
        private MyButton b10;
        private MyButton b11;
        private MyButton b12;
        private MyButton b13;
        private MyButton b14;
        private MyButton b15;
        private MyButton b16;
        private MyButton b17;
        private MyButton b22;
        private MyButton b25;
        private MyButton b21;
        private MyButton b20;
        private MyButton b24;
        private MyButton b19;
        private MyButton b23;
        private MyButton b18;
        private MyButton b26;
        private MyButton b27;
        private MyButton b28;
        private MyButton b29;
        private MyButton b30;
        private MyButton b35;
        private MyButton b38;
        private MyButton b34;
        private MyButton b33;
        private MyButton b37;
        private MyButton b32;
        private MyButton b36;
        private MyButton b31;
        private MyButton b39;
        private MyButton b49;
        private MyButton b45;
        private MyButton b50;
        private MyButton b46;
        private MyButton b47;
        private MyButton b51;
        private MyButton b40;
        private MyButton b41;
        private MyButton b42;
        private MyButton b43;
        private MyButton b48;
        private MyButton b52;
        private MyButton b44;
        private MyButton b56;
        private MyButton b61;
        private MyButton b65;
        private MyButton b57;
        private MyButton b55;
        private MyButton b54;
        private MyButton b53;
        private MyButton b64;
        private MyButton b60;
        private MyButton b59;
        private MyButton b63;
        private MyButton b58;
        private MyButton b62;
        /// <summary>
        /// Every key in index order, with index = row * 13 + column; for example b27 ("0", first
        /// key of the third row) is index 26.
        /// </summary>
        MyButton[] m_allButtons;
        /// <summary>
        /// Indexes 0-25 (b1-b26), the letters whose case Shift_button flips.
        /// </summary>
        MyButton[] m_AlphaButtons;
        /// <summary>
        /// Indexes 26-64 (b27-b65), stored shifted down by 26.
        /// </summary>
        MyButton[] m_OtherButtons;
        #endregion

        //the Shift-like button
        private System.Windows.Forms.Button Shift_button;
        private System.Windows.Forms.TextBox textBox1;
   		private System.ComponentModel.Container components;

        /// <summary>
        /// Reads the text last copied by textBox1_TextChanged or UpdateText; setting it goes
        /// through UpdateText so the text box changes as well.
        /// </summary>
        public string TextEntry
        {
            get {return m_enteredText;}
            set { UpdateText(value); }
        }

        /// <summary>
        /// Created in the constructor from this control's window handle and removed from the
        /// application's filters in Dispose.
        /// </summary>
        private KBSMessageFilter kbMF;

        #region Events
        /// <summary>
        /// Raised only through HandleFPOK.
        /// </summary>
        public event System.EventHandler FPOK;
        protected virtual void OnFPOK(EventArgs e)
        {
            if (FPOK != null) FPOK(this, e);
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Signed count of consecutive HandleRPG steps: positive for forward, negative for back,
        /// reset to 0 once it reaches 4 or -4.
        /// </summary>
        private int m_RPGStepCount = 0;
        private System.Windows.Forms.Button _CursorLeft_Button;
        private System.Windows.Forms.Button _CursorRight_Button;
        private System.Windows.Forms.Button _selectAll_Button;
        private System.Windows.Forms.Button _clear_Button;
        private System.Windows.Forms.Button _backSpace_Button;
        private System.Windows.Forms.Panel panel1;
        private string m_enteredText;
        #endregion

        /// <summary>
        /// The order matters: SetupTabOrder reads the buttons that InitializeComponent adds to
        /// Controls, and reading Handle creates the window handle before it is passed to the
        /// filter.
        /// </summary>
        public KeyBoardControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            SetupTabOrder();

            kbMF = new KBSMessageFilter((int)Handle, this );
            Application.AddMessageFilter(kbMF);
        }

        /// <summary>
        /// Writes the field and the box, then puts the caret after the last character so later key
        /// presses append; assigning Text also raises TextChanged, which copies the same value
        /// back.
        /// </summary>
        public void UpdateText(string strEntry)
        {
            m_enteredText = strEntry;
            this.textBox1.Text = m_enteredText;
            this.textBox1.SelectionStart = this.m_enteredText.Length;
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			// The filter is removed whether or not disposing is true, so it stops receiving
			// messages before the base dispose.
			Application.RemoveMessageFilter(kbMF);
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.b1 = new MyButton();
            this.b2 = new MyButton();
            this.b3 = new MyButton();
            this.b4 = new MyButton();
            this.b5 = new MyButton();
            this.b6 = new MyButton();
            this.b7 = new MyButton();
            this.b8 = new MyButton();
            this.b9 = new MyButton();
            this.b10 = new MyButton();
            this.b11 = new MyButton();
            this.b12 = new MyButton();
            this.b13 = new MyButton();
            this.b14 = new MyButton();
            this.b15 = new MyButton();
            this.b17 = new MyButton();
            this.b22 = new MyButton();
            this.b25 = new MyButton();
            this.b21 = new MyButton();
            this.b20 = new MyButton();
            this.b24 = new MyButton();
            this.b19 = new MyButton();
            this.b23 = new MyButton();
            this.b18 = new MyButton();
            this.b26 = new MyButton();
            this.b27 = new MyButton();
            this.b28 = new MyButton();
            this.b29 = new MyButton();
            this.b30 = new MyButton();
            this.b35 = new MyButton();
            this.b38 = new MyButton();
            this.b34 = new MyButton();
            this.b33 = new MyButton();
            this.b37 = new MyButton();
            this.b32 = new MyButton();
            this.b36 = new MyButton();
            this.b31 = new MyButton();
            this.b39 = new MyButton();
            this.b49 = new MyButton();
            this.b45 = new MyButton();
            this.b50 = new MyButton();
            this.b46 = new MyButton();
            this.b47 = new MyButton();
            this.b51 = new MyButton();
            this.b40 = new MyButton();
            this.b41 = new MyButton();
            this.b42 = new MyButton();
            this.b43 = new MyButton();
            this.b48 = new MyButton();
            this.b52 = new MyButton();
            this.b44 = new MyButton();
            this.b56 = new MyButton();
            this.b61 = new MyButton();
            this.b65 = new MyButton();
            this.b57 = new MyButton();
            this.b55 = new MyButton();
            this.b54 = new MyButton();
            this.b53 = new MyButton();
            this.b64 = new MyButton();
            this.b60 = new MyButton();
            this.b59 = new MyButton();
            this.b63 = new MyButton();
            this.b58 = new MyButton();
            this.b62 = new MyButton();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.Shift_button = new System.Windows.Forms.Button();
            this._CursorLeft_Button = new System.Windows.Forms.Button();
            this._CursorRight_Button = new System.Windows.Forms.Button();
            this._selectAll_Button = new System.Windows.Forms.Button();
            this._clear_Button = new System.Windows.Forms.Button();
            this._backSpace_Button = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.b16 = new MyButton();
            this.SuspendLayout();
            // 
            // b1
            // 
            this.b1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b1.Location = new System.Drawing.Point(8, 8);
            this.b1.Name = "b1";
            this.b1.Size = new System.Drawing.Size(30, 30);
            this.b1.TabIndex = 1;
            this.b1.TabStop = false;
            this.b1.Text = "A";
            this.b1.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b1.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b1.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b2
            // 
            this.b2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b2.Location = new System.Drawing.Point(40, 8);
            this.b2.Name = "b2";
            this.b2.Size = new System.Drawing.Size(30, 30);
            this.b2.TabIndex = 1;
            this.b2.TabStop = false;
            this.b2.Text = "B";
            this.b2.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b2.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b2.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b3
            // 
            this.b3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b3.Location = new System.Drawing.Point(72, 8);
            this.b3.Name = "b3";
            this.b3.Size = new System.Drawing.Size(30, 30);
            this.b3.TabIndex = 1;
            this.b3.TabStop = false;
            this.b3.Text = "C";
            this.b3.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b3.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b3.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b4
            // 
            this.b4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b4.Location = new System.Drawing.Point(104, 8);
            this.b4.Name = "b4";
            this.b4.Size = new System.Drawing.Size(30, 30);
            this.b4.TabIndex = 1;
            this.b4.TabStop = false;
            this.b4.Text = "D";
            this.b4.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b4.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b4.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b5
            // 
            this.b5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b5.Location = new System.Drawing.Point(136, 8);
            this.b5.Name = "b5";
            this.b5.Size = new System.Drawing.Size(30, 30);
            this.b5.TabIndex = 1;
            this.b5.TabStop = false;
            this.b5.Text = "E";
            this.b5.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b5.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b5.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b6
            // 
            this.b6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b6.Location = new System.Drawing.Point(168, 8);
            this.b6.Name = "b6";
            this.b6.Size = new System.Drawing.Size(30, 30);
            this.b6.TabIndex = 1;
            this.b6.TabStop = false;
            this.b6.Text = "F";
            this.b6.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b6.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b6.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b7
            // 
            this.b7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b7.Location = new System.Drawing.Point(200, 8);
            this.b7.Name = "b7";
            this.b7.Size = new System.Drawing.Size(30, 30);
            this.b7.TabIndex = 1;
            this.b7.TabStop = false;
            this.b7.Text = "G";
            this.b7.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b7.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b7.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b7.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b8
            // 
            this.b8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b8.Location = new System.Drawing.Point(232, 8);
            this.b8.Name = "b8";
            this.b8.Size = new System.Drawing.Size(30, 30);
            this.b8.TabIndex = 1;
            this.b8.TabStop = false;
            this.b8.Text = "H";
            this.b8.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b8.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b8.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b9
            // 
            this.b9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b9.Location = new System.Drawing.Point(264, 8);
            this.b9.Name = "b9";
            this.b9.Size = new System.Drawing.Size(30, 30);
            this.b9.TabIndex = 1;
            this.b9.TabStop = false;
            this.b9.Text = "I";
            this.b9.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b9.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b9.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b9.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b10
            // 
            this.b10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b10.Location = new System.Drawing.Point(296, 8);
            this.b10.Name = "b10";
            this.b10.Size = new System.Drawing.Size(30, 30);
            this.b10.TabIndex = 1;
            this.b10.TabStop = false;
            this.b10.Text = "J";
            this.b10.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b10.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b10.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b10.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b11
            // 
            this.b11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b11.Location = new System.Drawing.Point(328, 8);
            this.b11.Name = "b11";
            this.b11.Size = new System.Drawing.Size(30, 30);
            this.b11.TabIndex = 1;
            this.b11.TabStop = false;
            this.b11.Text = "K";
            this.b11.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b11.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b11.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b11.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b12
            // 
            this.b12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b12.Location = new System.Drawing.Point(360, 8);
            this.b12.Name = "b12";
            this.b12.Size = new System.Drawing.Size(30, 30);
            this.b12.TabIndex = 1;
            this.b12.TabStop = false;
            this.b12.Text = "L";
            this.b12.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b12.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b12.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b12.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b13
            // 
            this.b13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b13.Location = new System.Drawing.Point(392, 8);
            this.b13.Name = "b13";
            this.b13.Size = new System.Drawing.Size(30, 30);
            this.b13.TabIndex = 1;
            this.b13.TabStop = false;
            this.b13.Text = "M";
            this.b13.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b13.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b13.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b13.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b14
            // 
            this.b14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b14.Location = new System.Drawing.Point(8, 40);
            this.b14.Name = "b14";
            this.b14.Size = new System.Drawing.Size(30, 30);
            this.b14.TabIndex = 1;
            this.b14.TabStop = false;
            this.b14.Text = "N";
            this.b14.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b14.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b14.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b14.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b15
            // 
            this.b15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b15.Location = new System.Drawing.Point(40, 40);
            this.b15.Name = "b15";
            this.b15.Size = new System.Drawing.Size(30, 30);
            this.b15.TabIndex = 1;
            this.b15.TabStop = false;
            this.b15.Text = "O";
            this.b15.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b15.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b15.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b15.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b17
            // 
            this.b17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b17.Location = new System.Drawing.Point(104, 40);
            this.b17.Name = "b17";
            this.b17.Size = new System.Drawing.Size(30, 30);
            this.b17.TabIndex = 1;
            this.b17.TabStop = false;
            this.b17.Text = "Q";
            this.b17.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b17.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b17.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b17.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b22
            // 
            this.b22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b22.Location = new System.Drawing.Point(264, 40);
            this.b22.Name = "b22";
            this.b22.Size = new System.Drawing.Size(30, 30);
            this.b22.TabIndex = 1;
            this.b22.TabStop = false;
            this.b22.Text = "V";
            this.b22.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b22.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b22.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b22.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b25
            // 
            this.b25.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b25.Location = new System.Drawing.Point(360, 40);
            this.b25.Name = "b25";
            this.b25.Size = new System.Drawing.Size(30, 30);
            this.b25.TabIndex = 1;
            this.b25.TabStop = false;
            this.b25.Text = "Y";
            this.b25.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b25.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b25.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b25.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b21
            // 
            this.b21.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b21.Location = new System.Drawing.Point(232, 40);
            this.b21.Name = "b21";
            this.b21.Size = new System.Drawing.Size(30, 30);
            this.b21.TabIndex = 1;
            this.b21.TabStop = false;
            this.b21.Text = "U";
            this.b21.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b21.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b21.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b21.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b20
            // 
            this.b20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b20.Location = new System.Drawing.Point(200, 40);
            this.b20.Name = "b20";
            this.b20.Size = new System.Drawing.Size(30, 30);
            this.b20.TabIndex = 1;
            this.b20.TabStop = false;
            this.b20.Text = "T";
            this.b20.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b20.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b20.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b20.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b24
            // 
            this.b24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b24.Location = new System.Drawing.Point(328, 40);
            this.b24.Name = "b24";
            this.b24.Size = new System.Drawing.Size(30, 30);
            this.b24.TabIndex = 1;
            this.b24.TabStop = false;
            this.b24.Text = "X";
            this.b24.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b24.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b24.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b24.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b19
            // 
            this.b19.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b19.Location = new System.Drawing.Point(168, 40);
            this.b19.Name = "b19";
            this.b19.Size = new System.Drawing.Size(30, 30);
            this.b19.TabIndex = 1;
            this.b19.TabStop = false;
            this.b19.Text = "S";
            this.b19.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b19.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b19.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b19.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b23
            // 
            this.b23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b23.Location = new System.Drawing.Point(296, 40);
            this.b23.Name = "b23";
            this.b23.Size = new System.Drawing.Size(30, 30);
            this.b23.TabIndex = 1;
            this.b23.TabStop = false;
            this.b23.Text = "W";
            this.b23.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b23.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b23.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b23.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b18
            // 
            this.b18.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b18.Location = new System.Drawing.Point(136, 40);
            this.b18.Name = "b18";
            this.b18.Size = new System.Drawing.Size(30, 30);
            this.b18.TabIndex = 1;
            this.b18.TabStop = false;
            this.b18.Text = "R";
            this.b18.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b18.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b18.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b18.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b26
            // 
            this.b26.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b26.Location = new System.Drawing.Point(392, 40);
            this.b26.Name = "b26";
            this.b26.Size = new System.Drawing.Size(30, 30);
            this.b26.TabIndex = 1;
            this.b26.TabStop = false;
            this.b26.Text = "Z";
            this.b26.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b26.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b26.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b26.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b27
            // 
            this.b27.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b27.Location = new System.Drawing.Point(8, 80);
            this.b27.Name = "b27";
            this.b27.Size = new System.Drawing.Size(30, 30);
            this.b27.TabIndex = 1;
            this.b27.TabStop = false;
            this.b27.Text = "0";
            this.b27.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b27.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b27.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b27.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b28
            // 
            this.b28.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b28.Location = new System.Drawing.Point(40, 80);
            this.b28.Name = "b28";
            this.b28.Size = new System.Drawing.Size(30, 30);
            this.b28.TabIndex = 1;
            this.b28.TabStop = false;
            this.b28.Text = "1";
            this.b28.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b28.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b28.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b28.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b29
            // 
            this.b29.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b29.Location = new System.Drawing.Point(72, 80);
            this.b29.Name = "b29";
            this.b29.Size = new System.Drawing.Size(30, 30);
            this.b29.TabIndex = 1;
            this.b29.TabStop = false;
            this.b29.Text = "2";
            this.b29.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b29.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b29.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b29.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b30
            // 
            this.b30.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b30.Location = new System.Drawing.Point(104, 80);
            this.b30.Name = "b30";
            this.b30.Size = new System.Drawing.Size(30, 30);
            this.b30.TabIndex = 1;
            this.b30.TabStop = false;
            this.b30.Text = "3";
            this.b30.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b30.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b30.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b30.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b35
            // 
            this.b35.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b35.Location = new System.Drawing.Point(264, 80);
            this.b35.Name = "b35";
            this.b35.Size = new System.Drawing.Size(30, 30);
            this.b35.TabIndex = 1;
            this.b35.TabStop = false;
            this.b35.Text = "8";
            this.b35.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b35.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b35.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b35.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b38
            // 
            this.b38.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b38.Location = new System.Drawing.Point(360, 80);
            this.b38.Name = "b38";
            this.b38.Size = new System.Drawing.Size(30, 30);
            this.b38.TabIndex = 1;
            this.b38.TabStop = false;
            this.b38.Text = "_";
            this.b38.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b38.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b38.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b38.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b34
            // 
            this.b34.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b34.Location = new System.Drawing.Point(232, 80);
            this.b34.Name = "b34";
            this.b34.Size = new System.Drawing.Size(30, 30);
            this.b34.TabIndex = 1;
            this.b34.TabStop = false;
            this.b34.Text = "7";
            this.b34.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b34.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b34.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b34.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b33
            // 
            this.b33.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b33.Location = new System.Drawing.Point(200, 80);
            this.b33.Name = "b33";
            this.b33.Size = new System.Drawing.Size(30, 30);
            this.b33.TabIndex = 1;
            this.b33.TabStop = false;
            this.b33.Text = "6";
            this.b33.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b33.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b33.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b33.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b37
            // 
            this.b37.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b37.Location = new System.Drawing.Point(328, 80);
            this.b37.Name = "b37";
            this.b37.Size = new System.Drawing.Size(30, 30);
            this.b37.TabIndex = 1;
            this.b37.TabStop = false;
            this.b37.Text = ".";
            this.b37.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b37.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b37.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b37.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b32
            // 
            this.b32.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b32.Location = new System.Drawing.Point(168, 80);
            this.b32.Name = "b32";
            this.b32.Size = new System.Drawing.Size(30, 30);
            this.b32.TabIndex = 1;
            this.b32.TabStop = false;
            this.b32.Text = "5";
            this.b32.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b32.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b32.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b32.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b36
            // 
            this.b36.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b36.Location = new System.Drawing.Point(296, 80);
            this.b36.Name = "b36";
            this.b36.Size = new System.Drawing.Size(30, 30);
            this.b36.TabIndex = 1;
            this.b36.TabStop = false;
            this.b36.Text = "9";
            this.b36.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b36.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b36.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b36.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b31
            // 
            this.b31.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b31.Location = new System.Drawing.Point(136, 80);
            this.b31.Name = "b31";
            this.b31.Size = new System.Drawing.Size(30, 30);
            this.b31.TabIndex = 1;
            this.b31.TabStop = false;
            this.b31.Text = "4";
            this.b31.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b31.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b31.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b31.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b39
            // 
            this.b39.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b39.Location = new System.Drawing.Point(392, 80);
            this.b39.Name = "b39";
            this.b39.Size = new System.Drawing.Size(30, 30);
            this.b39.TabIndex = 1;
            this.b39.TabStop = false;
            this.b39.Text = "-";
            this.b39.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b39.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b39.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b39.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b49
            // 
            this.b49.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b49.Location = new System.Drawing.Point(296, 112);
            this.b49.Name = "b49";
            this.b49.Size = new System.Drawing.Size(30, 30);
            this.b49.TabIndex = 1;
            this.b49.TabStop = false;
            this.b49.Text = ")";
            this.b49.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b49.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b49.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b49.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b45
            // 
            this.b45.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b45.Location = new System.Drawing.Point(168, 112);
            this.b45.Name = "b45";
            this.b45.Size = new System.Drawing.Size(30, 30);
            this.b45.TabIndex = 1;
            this.b45.TabStop = false;
            this.b45.Text = "^";
            this.b45.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b45.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b45.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b45.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b50
            // 
            this.b50.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b50.Location = new System.Drawing.Point(328, 112);
            this.b50.Name = "b50";
            this.b50.Size = new System.Drawing.Size(30, 30);
            this.b50.TabIndex = 1;
            this.b50.TabStop = false;
            this.b50.Text = "+";
            this.b50.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b50.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b50.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b50.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b46
            // 
            this.b46.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b46.Location = new System.Drawing.Point(200, 112);
            this.b46.Name = "b46";
            this.b46.Size = new System.Drawing.Size(30, 30);
            this.b46.TabIndex = 1;
            this.b46.TabStop = false;
            this.b46.Text = "&";
            this.b46.UseMnemonic = false;
            this.b46.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b46.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b46.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b46.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b47
            // 
            this.b47.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b47.Location = new System.Drawing.Point(232, 112);
            this.b47.Name = "b47";
            this.b47.Size = new System.Drawing.Size(30, 30);
            this.b47.TabIndex = 1;
            this.b47.TabStop = false;
            this.b47.Text = "*";
            this.b47.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b47.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b47.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b47.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b51
            // 
            this.b51.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b51.Location = new System.Drawing.Point(360, 112);
            this.b51.Name = "b51";
            this.b51.Size = new System.Drawing.Size(30, 30);
            this.b51.TabIndex = 1;
            this.b51.TabStop = false;
            this.b51.Text = "[";
            this.b51.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b51.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b51.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b51.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b40
            // 
            this.b40.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b40.Location = new System.Drawing.Point(8, 112);
            this.b40.Name = "b40";
            this.b40.Size = new System.Drawing.Size(30, 30);
            this.b40.TabIndex = 1;
            this.b40.TabStop = false;
            this.b40.Text = "~";
            this.b40.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b40.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b40.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b40.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b41
            // 
            this.b41.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b41.Location = new System.Drawing.Point(40, 112);
            this.b41.Name = "b41";
            this.b41.Size = new System.Drawing.Size(30, 30);
            this.b41.TabIndex = 1;
            this.b41.TabStop = false;
            this.b41.Text = "@";
            this.b41.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b41.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b41.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b41.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b42
            // 
            this.b42.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b42.Location = new System.Drawing.Point(72, 112);
            this.b42.Name = "b42";
            this.b42.Size = new System.Drawing.Size(30, 30);
            this.b42.TabIndex = 1;
            this.b42.TabStop = false;
            this.b42.Text = "#";
            this.b42.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b42.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b42.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b42.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b43
            // 
            this.b43.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b43.Location = new System.Drawing.Point(104, 112);
            this.b43.Name = "b43";
            this.b43.Size = new System.Drawing.Size(30, 30);
            this.b43.TabIndex = 1;
            this.b43.TabStop = false;
            this.b43.Text = "$";
            this.b43.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b43.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b43.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b43.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b48
            // 
            this.b48.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b48.Location = new System.Drawing.Point(264, 112);
            this.b48.Name = "b48";
            this.b48.Size = new System.Drawing.Size(30, 30);
            this.b48.TabIndex = 1;
            this.b48.TabStop = false;
            this.b48.Text = "(";
            this.b48.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b48.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b48.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b48.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b52
            // 
            this.b52.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b52.Location = new System.Drawing.Point(392, 112);
            this.b52.Name = "b52";
            this.b52.Size = new System.Drawing.Size(30, 30);
            this.b52.TabIndex = 1;
            this.b52.TabStop = false;
            this.b52.Text = "]";
            this.b52.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b52.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b52.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b52.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b44
            // 
            this.b44.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b44.Location = new System.Drawing.Point(136, 112);
            this.b44.Name = "b44";
            this.b44.Size = new System.Drawing.Size(30, 30);
            this.b44.TabIndex = 1;
            this.b44.TabStop = false;
            this.b44.Text = "%";
            this.b44.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b44.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b44.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b44.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b56
            // 
            this.b56.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b56.Location = new System.Drawing.Point(104, 144);
            this.b56.Name = "b56";
            this.b56.Size = new System.Drawing.Size(30, 30);
            this.b56.TabIndex = 1;
            this.b56.TabStop = false;
            this.b56.Text = "\\";
            this.b56.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b56.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b56.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b56.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b61
            // 
            this.b61.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b61.Location = new System.Drawing.Point(264, 144);
            this.b61.Name = "b61";
            this.b61.Size = new System.Drawing.Size(30, 30);
            this.b61.TabIndex = 1;
            this.b61.TabStop = false;
            this.b61.Text = ">";
            this.b61.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b61.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b61.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b61.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b65
            // 
            this.b65.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b65.Location = new System.Drawing.Point(392, 144);
            this.b65.Name = "b65";
            this.b65.Size = new System.Drawing.Size(30, 30);
            this.b65.TabIndex = 1;
            this.b65.TabStop = false;
            this.b65.Text = "SP";
            this.b65.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b65.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b65.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b65.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b57
            // 
            this.b57.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b57.Location = new System.Drawing.Point(136, 144);
            this.b57.Name = "b57";
            this.b57.Size = new System.Drawing.Size(30, 30);
            this.b57.TabIndex = 1;
            this.b57.TabStop = false;
            this.b57.Text = "/";
            this.b57.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b57.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b57.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b57.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b55
            // 
            this.b55.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b55.Location = new System.Drawing.Point(72, 144);
            this.b55.Name = "b55";
            this.b55.Size = new System.Drawing.Size(30, 30);
            this.b55.TabIndex = 1;
            this.b55.TabStop = false;
            this.b55.Text = "|";
            this.b55.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b55.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b55.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b55.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b54
            // 
            this.b54.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b54.Location = new System.Drawing.Point(40, 144);
            this.b54.Name = "b54";
            this.b54.Size = new System.Drawing.Size(30, 30);
            this.b54.TabIndex = 1;
            this.b54.TabStop = false;
            this.b54.Text = "}";
            this.b54.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b54.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b54.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b54.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b53
            // 
            this.b53.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b53.Location = new System.Drawing.Point(8, 144);
            this.b53.Name = "b53";
            this.b53.Size = new System.Drawing.Size(30, 30);
            this.b53.TabIndex = 1;
            this.b53.TabStop = false;
            this.b53.Text = "{";
            this.b53.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b53.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b53.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b53.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b64
            // 
            this.b64.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b64.Location = new System.Drawing.Point(360, 144);
            this.b64.Name = "b64";
            this.b64.Size = new System.Drawing.Size(30, 30);
            this.b64.TabIndex = 1;
            this.b64.TabStop = false;
            this.b64.Text = ",";
            this.b64.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b64.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b64.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b64.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b60
            // 
            this.b60.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b60.Location = new System.Drawing.Point(232, 144);
            this.b60.Name = "b60";
            this.b60.Size = new System.Drawing.Size(30, 30);
            this.b60.TabIndex = 1;
            this.b60.TabStop = false;
            this.b60.Text = "<";
            this.b60.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b60.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b60.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b60.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b59
            // 
            this.b59.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b59.Location = new System.Drawing.Point(200, 144);
            this.b59.Name = "b59";
            this.b59.Size = new System.Drawing.Size(30, 30);
            this.b59.TabIndex = 1;
            this.b59.TabStop = false;
            this.b59.Text = "?";
            this.b59.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b59.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b59.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b59.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b63
            // 
            this.b63.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b63.Location = new System.Drawing.Point(328, 144);
            this.b63.Name = "b63";
            this.b63.Size = new System.Drawing.Size(30, 30);
            this.b63.TabIndex = 1;
            this.b63.TabStop = false;
            this.b63.Text = ":";
            this.b63.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b63.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b63.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b63.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b58
            // 
            this.b58.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b58.Location = new System.Drawing.Point(168, 144);
            this.b58.Name = "b58";
            this.b58.Size = new System.Drawing.Size(30, 30);
            this.b58.TabIndex = 1;
            this.b58.TabStop = false;
            this.b58.Text = "\"";
            this.b58.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b58.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b58.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b58.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // b62
            // 
            this.b62.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b62.Location = new System.Drawing.Point(296, 144);
            this.b62.Name = "b62";
            this.b62.Size = new System.Drawing.Size(30, 30);
            this.b62.TabIndex = 1;
            this.b62.TabStop = false;
            this.b62.Text = "\'";
            this.b62.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b62.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b62.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b62.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(15, 199);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(400, 20);
            this.textBox1.TabIndex = 101;
            this.textBox1.Text = "";
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // Shift_button
            // 
            this.Shift_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Shift_button.Location = new System.Drawing.Point(424, 8);
            this.Shift_button.Name = "Shift_button";
            this.Shift_button.Size = new System.Drawing.Size(62, 62);
            this.Shift_button.TabIndex = 107;
            this.Shift_button.Text = "caps  off";
            this.Shift_button.Click += new System.EventHandler(this.Shift_button_Click);
            // 
            // _CursorLeft_Button
            // 
            this._CursorLeft_Button.Location = new System.Drawing.Point(15, 223);
            this._CursorLeft_Button.Name = "_CursorLeft_Button";
            this._CursorLeft_Button.Size = new System.Drawing.Size(32, 23);
            this._CursorLeft_Button.TabIndex = 102;
            this._CursorLeft_Button.Text = "<<";
            this._CursorLeft_Button.Click += new System.EventHandler(this._CursorLeft_Button_Click);
            // 
            // _CursorRight_Button
            // 
            this._CursorRight_Button.Location = new System.Drawing.Point(50, 223);
            this._CursorRight_Button.Name = "_CursorRight_Button";
            this._CursorRight_Button.Size = new System.Drawing.Size(32, 23);
            this._CursorRight_Button.TabIndex = 103;
            this._CursorRight_Button.Text = ">>";
            this._CursorRight_Button.Click += new System.EventHandler(this._CursorRight_Button_Click);
            // 
            // _selectAll_Button
            // 
            this._selectAll_Button.Location = new System.Drawing.Point(175, 223);
            this._selectAll_Button.Name = "_selectAll_Button";
            this._selectAll_Button.TabIndex = 104;
            this._selectAll_Button.Text = "Select All";
            this._selectAll_Button.Click += new System.EventHandler(this._selectAll_Button_Click);
            // 
            // _clear_Button
            // 
            this._clear_Button.Location = new System.Drawing.Point(255, 223);
            this._clear_Button.Name = "_clear_Button";
            this._clear_Button.TabIndex = 105;
            this._clear_Button.Text = "Clear";
            this._clear_Button.Click += new System.EventHandler(this._clear_Button_Click);
            // 
            // _backSpace_Button
            // 
            this._backSpace_Button.Location = new System.Drawing.Point(340, 223);
            this._backSpace_Button.Name = "_backSpace_Button";
            this._backSpace_Button.TabIndex = 106;
            this._backSpace_Button.Text = "Backspace";
            this._backSpace_Button.Click += new System.EventHandler(this._backSpace_Button_Click);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.TabIndex = 108;
            // 
            // b16
            // 
            this.b16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.b16.Location = new System.Drawing.Point(72, 40);
            this.b16.Name = "b16";
            this.b16.Size = new System.Drawing.Size(30, 30);
            this.b16.TabIndex = 1;
            this.b16.TabStop = false;
            this.b16.Text = "P";
            this.b16.Click += new System.EventHandler(this.On_KeyPad_Click);
            this.b16.Enter += new System.EventHandler(this.On_Get_Focus);
            this.b16.KeyDown += new System.Windows.Forms.KeyEventHandler(this.On_KeyPad_KeyDown);
            this.b16.Leave += new System.EventHandler(this.On_Loose_Focus);
            // 
            // KeyBoardControl
            // 
            this.CausesValidation = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.b1,
                                                                          this.b2,
                                                                          this.b3,
                                                                          this.b4,
                                                                          this.b5,
                                                                          this.b6,
                                                                          this.b7,
                                                                          this.b8,
                                                                          this.b9,
                                                                          this.b10,
                                                                          this.b11,
                                                                          this.b12,
                                                                          this.b13,
                                                                          this.b14,
                                                                          this.b15,
                                                                          this.b16,
                                                                          this.b17,
                                                                          this.b18,
                                                                          this.b19,
                                                                          this.b20,
                                                                          this.b21,
                                                                          this.b22,
                                                                          this.b23,
                                                                          this.b24,
                                                                          this.b25,
                                                                          this.b26,
                                                                          this.b27,
                                                                          this.b28,
                                                                          this.b29,
                                                                          this.b30,
                                                                          this.b31,
                                                                          this.b32,
                                                                          this.b33,
                                                                          this.b34,
                                                                          this.b35,
                                                                          this.b36,
                                                                          this.b37,
                                                                          this.b38,
                                                                          this.b39,
                                                                          this.b40,
                                                                          this.b41,
                                                                          this.b42,
                                                                          this.b43,
                                                                          this.b44,
                                                                          this.b45,
                                                                          this.b46,
                                                                          this.b47,
                                                                          this.b48,
                                                                          this.b49,
                                                                          this.b50,
                                                                          this.b51,
                                                                          this.b52,
                                                                          this.b53,
                                                                          this.b54,
                                                                          this.b55,
                                                                          this.b56,
                                                                          this.b57,
                                                                          this.b58,
                                                                          this.b59,
                                                                          this.b60,
                                                                          this.b61,
                                                                          this.b62,
                                                                          this.b63,
                                                                          this.b64,
                                                                          this.b65,
                                                                          this.textBox1,
                                                                          this._CursorLeft_Button,
                                                                          this._CursorRight_Button,
                                                                          this._selectAll_Button,
                                                                          this._clear_Button,
                                                                          this._backSpace_Button,
                                                                          this.Shift_button});
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "KeyBoardControl";
            this.Size = new System.Drawing.Size(496, 264);
            this.ResumeLayout(false);

        }
		#endregion
        #region Private Methods
        /// <summary>
        /// The caption itself is the state, compared by exact text including the double space.
        /// While it reads "caps  off" the letters are upper case; a click lowers them and shows
        /// "CAPS  ON", and the next click reverses both.
        /// </summary>
        private void Shift_button_Click(object sender, System.EventArgs e)
        {
            if (Shift_button.Text == "caps  off")
            {
                    for (int i=0; i <m_AlphaButtons.Length; i++)
                    {
                        m_AlphaButtons[i].Text = m_AlphaButtons[i].Text.ToLower(); 
                    }

                Shift_button.Text = "CAPS  ON";
            }
            else
            {
                    for (int i=0; i <m_AlphaButtons.Length; i++)
                    {
                        m_AlphaButtons[i].Text = m_AlphaButtons[i].Text.ToUpper(); 
                    }

                Shift_button.Text = "caps  off";
            }
        }
        /// <summary>
        /// Must run after InitializeComponent. Every control whose name starts with "b" must be
        /// followed by a number from 1 to 65, or Convert or the array index throws. Each of b1-b65
        /// must exist, or the tab loop below meets a null slot. Example: "b40" gives index 39,
        /// stored in m_allButtons[39] and m_OtherButtons[13].
        /// </summary>
        private void SetupTabOrder()
        {
            m_allButtons = new MyButton[65];
            m_AlphaButtons = new MyButton[26];
            m_OtherButtons = new MyButton[39];

            //First get references to all of the buttons that we've added to the form.
            int nControls = Controls.Count;
            for (int i = 0; i < nControls; i++)
            {
                string controlName = Controls[i].Name;
                if (controlName.StartsWith("b"))
                {
                    //Get the index of the baseControl name. 
                    int index = System.Convert.ToInt32(controlName.Substring(1)) - 1;
                    m_allButtons[index] = (MyButton)Controls[i];
                    
                    if (index < 26) 
                        m_AlphaButtons[index] = (MyButton)Controls[i];
                    else
                    {
                        index -= 26;
                        m_OtherButtons[index] = (MyButton)Controls[i];
                    }
                }
            }
            //now set the TabOrder.
            for (int i = 0; i < m_allButtons.Length; i++)
            {
                // Replaces the designer's TabIndex of 1 on every key with its grid index, so Tab
                // order follows the rows.
                m_allButtons[i].TabIndex = i;
                m_allButtons[i].TabStop = true;
            }
            //Set b1 as the focused button
            m_allButtons[0].Focus();
        }

        /// <summary>
        /// Focusing a key raises its Enter, so this also runs whenever On_Move_* focuses a key; it
        /// paints the highlight and passes the control to the filter.
        /// </summary>
        private void On_Get_Focus(object sender, System.EventArgs e)
        {
            MyButton button = (MyButton)sender; 
            button.Focus();
            button.BackColor = SystemColors.Highlight;
            button.ForeColor = SystemColors.HighlightText;
            kbMF.UpdateForm(this);
        }

        /// <summary>
        /// Undoes both colours that On_Get_Focus set, when focus moves to any other control.
        /// </summary>
        private void On_Loose_Focus(object sender, System.EventArgs e)
        {
            MyButton button = (MyButton)sender; 
            button.BackColor = SystemColors.Control;
            button.ForeColor = SystemColors.ControlText;
        }

        /// <summary>
        /// Steps one key forward and wraps from b65 (index 64) to b1 (index 0).
        /// </summary>
        private void On_Move_Right(object sender)
        {
            MyButton button = (MyButton) sender;
            int index = System.Convert.ToInt32(button.Name.Substring(1)) - 1;

            button.BackColor = SystemColors.Control;

            int newIndex = (index == (m_allButtons.Length - 1)) ? 0 : (index + 1);
            m_allButtons[newIndex].Focus();
            m_allButtons[newIndex].BackColor = SystemColors.Highlight;    
        }

        /// <summary>
        /// Steps one key back and wraps from b1 to b65.
        /// </summary>
        private void On_Move_Left(object sender)
        {
            MyButton button = (MyButton) sender;
            int index = System.Convert.ToInt32(button.Name.Substring(1)) - 1;

            button.BackColor = SystemColors.Control;

            int newIndex = (index == 0) ? (m_allButtons.Length - 1) : (index - 1);
            m_allButtons[newIndex].Focus();
            m_allButtons[newIndex].BackColor = SystemColors.Highlight;    
        }

        private void On_Move_Up(object sender)
        {
            MyButton button = (MyButton) sender;
            int index = System.Convert.ToInt32(button.Name.Substring(1)) - 1;

            button.BackColor = SystemColors.Control;

            // Moves to the same column one row up and wraps from the top row to the bottom.
            // Example: C (b3, index 2) goes to index 54, b55 "|", which also sits at x 72.
            int newIndex = (index < 13)? index + 52 : index - 13;
            
            m_allButtons[newIndex].Focus();
            m_allButtons[newIndex].BackColor = SystemColors.Highlight;    
        }

        private void On_Move_Down(object sender)
        {
            MyButton button = (MyButton) sender;
            int index = System.Convert.ToInt32(button.Name.Substring(1)) - 1;

            button.BackColor = SystemColors.Control;
            // Moves one row down and wraps from the bottom row to the top. Example: b61 ">" (index
            // 60) goes to index 8, b9 "I", both at x 264.
            int newIndex = (index > 51)? index - 52 : index + 13;
            m_allButtons[newIndex].Focus();
            m_allButtons[newIndex].BackColor = SystemColors.Highlight;    
        }

        private void On_KeyPad_Click(object sender, System.EventArgs e)
        {
            MyButton button = (MyButton) sender;
            // The space key is captioned "SP", so its text cannot be inserted as is.
            if (button.Text == "SP")
                AddText(" "); //add a space between words
            else
                AddText(button.Text);
        }

        /// <summary>
        /// Tab and Shift+Tab reach this handler because MyButton.IsInputKey reports them, and the
        /// arrows, as input keys.
        /// </summary>
        private void On_KeyPad_KeyDown(object sender, KeyEventArgs e)
        {
            switch ( e.KeyCode )
            {
                case Keys.Up:
                    On_Move_Up(sender);
                    break;
                case Keys.Down:
                    On_Move_Down(sender);
                    break;
                case Keys.Right:
                    On_Move_Right(sender);
                    break;

                // Tab wraps like the arrows except at the ends of the grid: Shift+Tab on A goes to
                // Shift_button, and Tab on SP, the last key, goes to the text box. The test uses
                // the focused key, but the move uses sender.
                case Keys.Tab:
                    if (e.Shift)
                    {
                        MyButton button = FindFocus();
                        if (button.Text.ToUpper() == "A")
                        {
                            // when scanning hit Shift key as input
                            Shift_button.Focus();
                        }
                        else
                        {
                            On_Move_Left(sender);
                        }
                    }
                    else
                    {
                        MyButton button = FindFocus();
                        if (button.Text.ToUpper() == "SP")
                        {
                            //lets set the focus to the textbox if we're scanning
                            textBox1.Focus();
                        }
                        else
                        {
                            On_Move_Right(sender);
                        }
                    }
                break;

                case Keys.Left:
                    On_Move_Left(sender);
                    break;
            }
        }

        /// <summary>
        /// Replaces the selection with str and leaves the caret after it. Example: "HELLO" with
        /// SelectionStart 1 and length 3 becomes "HO" and then "HAO" for str "A", with the caret at
        /// 2. Each Text assignment raises TextChanged. The first two lines write a trace line to
        /// standard output.
        /// </summary>
        private void AddText(string str)
        {
            System.Console.OpenStandardOutput();
            System.Console.WriteLine("In AddText: " + str);
            int tempLength;
            int tempStart;
            tempLength = textBox1.SelectionLength;
            tempStart = textBox1.SelectionStart;
            textBox1.Text = textBox1.Text.Remove(tempStart, tempLength);
            textBox1.Text = textBox1.Text.Insert(tempStart, str);
            textBox1.SelectionStart = tempStart + str.Length;
            textBox1.SelectionLength = 0;
        }

        /// <summary>
        /// With a selection only the selected text is removed and the caret stays where the
        /// selection began; with none the whole text is cleared.
        /// </summary>
        private void _clear_Button_Click(object sender, System.EventArgs e)
        {
            string tempStr;
            int tempLength;
            int tempStart;
            tempStr = textBox1.SelectedText;
            if (tempStr != "")
            {
                tempLength = textBox1.SelectionLength;
                tempStart = textBox1.SelectionStart;
                textBox1.Text = textBox1.Text.Remove(tempStart, tempLength);
                textBox1.SelectionStart = tempStart;
            }
            else
                textBox1.Text = "";
            textBox1.SelectionLength = 0;
            textBox1.Focus();
        }

        private void _selectAll_Button_Click(object sender, System.EventArgs e)
        {
            textBox1.SelectionStart = 0;
            textBox1.SelectionLength = textBox1.Text.Length;
            textBox1.Focus();
        }

        /// <summary>
        /// With a selection it deletes the selection; otherwise it deletes the character before the
        /// caret. Example: "ABC" with the caret at 3 becomes "AB" with the caret at 2. At position
        /// 0 with no selection nothing changes.
        /// </summary>
        private void _backSpace_Button_Click(object sender, System.EventArgs e)
        {
            string tempStr;
            int tempLength;
            int tempStart;
            tempStr = textBox1.SelectedText;
            tempStart = textBox1.SelectionStart;
            if (tempStr != "")
            {
                tempLength = textBox1.SelectionLength;
                textBox1.Text = textBox1.Text.Remove(tempStart, tempLength);
                textBox1.SelectionStart = tempStart;
            }
            else if (tempStart != 0)
            {
                textBox1.Text = textBox1.Text.Remove(tempStart-1, 1);
                textBox1.SelectionStart = tempStart - 1;
            }
            textBox1.SelectionLength = 0;
            textBox1.Focus();
        }

        /// <summary>
        /// A selection collapses to its start without moving; otherwise the caret moves one left,
        /// and stays put at 0.
        /// </summary>
        private void _CursorLeft_Button_Click(object sender, System.EventArgs e)
        {
            int tempStart = textBox1.SelectionStart;
            int tempLength = textBox1.SelectionLength;
            if (tempStart != 0)
                textBox1.SelectionStart = tempStart - ((tempLength == 0) ? 1 : 0);
            textBox1.SelectionLength = 0;
            textBox1.Focus();
        }

        /// <summary>
        /// A selection collapses to its end, so start 2 with length 3 gives 5; otherwise the caret
        /// moves one right, and stays put at the end of the text.
        /// </summary>
        private void _CursorRight_Button_Click(object sender, System.EventArgs e)
        {
            int tempStart = textBox1.SelectionStart;
            int tempLength = textBox1.SelectionLength;

            if (tempStart != textBox1.Text.Length)
                textBox1.SelectionStart = tempStart + ((tempLength == 0) ? 1 : tempLength);
            textBox1.SelectionLength = 0;
            textBox1.Focus();
        }

        /// <summary>
        /// Only the sign of wParam counts. A step against the current direction restarts the count
        /// at 1 or -1: a count of -2 plus a forward step gives Max(1, -1) = 1. Four steps the same
        /// way move one key. Nothing happens while no key has focus.
        /// </summary>
        public void HandleRPG(int wParam, int lParam)
        {
            MyButton focusButton = FindFocus();
            if (focusButton!=null)
            {
                if (wParam > 0)
                {
                    m_RPGStepCount = Math.Max (1, m_RPGStepCount + 1);

                }
                else if (wParam < 0)
                {
                    m_RPGStepCount = Math.Min (-1, m_RPGStepCount - 1);
                }

                if (m_RPGStepCount >=4)
                {
                    m_RPGStepCount = 0;
                    On_Move_Right(focusButton);
                }
                else if (m_RPGStepCount <= -4)
                {
                    m_RPGStepCount = 0;
                    On_Move_Left(focusButton);
                }
            }
        }

        /// <summary>
        /// Lets outside code raise FPOK with empty arguments.
        /// </summary>
        public void HandleFPOK()
        {
            this.OnFPOK(new EventArgs());
        }

        /// <summary>
        /// Returns the first focused key in index order, or null when focus is on the text box or
        /// any other control.
        /// </summary>
        private MyButton FindFocus()
        {
            MyButton focusButton = null;
            for(int i=0;i<m_allButtons.Length;i++)
            {
                if (m_allButtons[i].Focused)
                {
                    focusButton = m_allButtons[i];
                    break;
                }
            }
            return focusButton;
        }
        #endregion

        /// <summary>
        /// Keeps m_enteredText in step with typing and with every edit the buttons make, since all
        /// of them go through textBox1.Text.
        /// </summary>
        private void textBox1_TextChanged(object sender, System.EventArgs e)
        {
            this.m_enteredText = textBox1.Text;
        }

	}
}
