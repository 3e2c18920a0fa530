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

			/// <summary>
			/// The arrow keys and Tab, with or without Shift, are input keys, so a message loop hands
			/// them to KeyDown and the keyboard's navigation rather than to the form's.
			/// </summary>
			protected override bool IsInputKey(Keys keyData)
			{
				switch (keyData & ~Keys.Shift)
				{
					case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Tab:
						return true;
				}
				return base.IsInputKey(keyData);
			}

}
