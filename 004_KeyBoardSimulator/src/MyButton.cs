#region Using directives

using System.Windows.Forms;

#endregion

public delegate void KeyDown(object sender, System.Windows.Forms.KeyEventArgs e);
    
public class MyButton:Button
{
			/// <summary>
			/// TabStop is turned back on after each key press so arrow and Tab navigation keeps
			/// reaching this button.
			/// </summary>
			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown (e);
				base.TabStop=true;
			}

}
