/*
 * Gates the application behind a registration window. Opening the form resets a per-user registry
 * mode value to NO, and a successful key check sets it to YES and shuts the application down. The
 * click handler upper-cases and trims both text boxes and rejects a pair that also passes the
 * 36-symbol check; otherwise it reports the result of the 34-symbol check. Both checks turn the
 * first five characters of one code into a base-26 number. They then require each of four
 * five-character groups of the other code, decoded through that group's own lookup table, to equal
 * it. Two static flags are shared by every instance: one blocks a second construction while the
 * window is shown, and the other suppresses the closing warning after success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TELDETRO
{
	/// <summary>
	/// Interaction logic for Registration.xaml
	/// </summary>
	public partial class Registration : Window
	{
		/// <summary>
		/// Set by the constructor and cleared by the closing handler, whether or not the close is
		/// cancelled; while it is true, a new instance skips InitializeComponent and the registry
		/// write.
		/// </summary>
		static Boolean alreadydisplayed = false;
		/// <summary>
		/// Set only after the YES value is written; once it is true, the closing handler no longer
		/// asks the user anything.
		/// </summary>
		static Boolean bRegistered      = false;

		/// <summary>
		/// Lookup tables for the 34-symbol check, one per group of the identification code. A
		/// character's index in its table is its digit, and a character absent from the table
		/// decodes as 34.
		/// </summary>
		static private char[] Cle_enr1 = {'C','U','0','6','D','J','P','V','1','7','E','K','Q','W','2','8','F','L','R','X','3','9','A','G','M','S','Y','4','B','H','N','T','Z','5'};
		static private char[] Cle_enr2 = {'J','P','V','1','D','7','E','K','Q','W','2','8','F','L','R','X','3','9','A','G','M','S','Y','4','B','H','N','T','Z','5','C','U','0','6'};
		static private char[] Cle_enr3 = {'Q','W','2','8','F','L','R','X','E','K','3','9','A','G','M','S','Y','4','B','H','N','T','Z','5','C','U','0','6','D','J','P','V','1','7'};
		static private char[] Cle_enr4 = {'X','3','9','A','G','M','S','Y','4','B','F','L','R','H','N','T','Z','5','C','U','0','6','D','J','P','V','1','7','E','K','Q','W','2','8'};
		/// <summary>
		/// Tables for the 36-symbol check. Each holds the same symbols as tables 1 to 4 plus 'I'
		/// and 'O', and a missing character decodes as 36.
		/// </summary>
		static private char[] Cle_enr5 = {'C','I','O','U','0','6','D','J','P','V','1','7','E','K','Q','W','2','8','F','L','R','X','3','9','A','G','M','S','Y','4','B','H','N','T','Z','5'};
		static private char[] Cle_enr6 = {'J','P','V','1','D','7','E','K','Q','W','2','8','F','L','R','X','3','9','A','G','M','S','Y','4','B','H','N','T','Z','5','C','I','O','U','0','6'};
		static private char[] Cle_enr7 = {'Q','W','2','8','F','L','R','X','E','K','3','9','A','G','M','S','Y','4','B','H','N','T','Z','5','C','I','O','U','0','6','D','J','P','V','1','7'};
		static private char[] Cle_enr8 = {'X','3','9','A','G','M','S','Y','4','B','F','L','R','H','N','T','Z','5','C','I','O','U','0','6','D','J','P','V','1','7','E','K','Q','W','2','8'};


		/// <summary>
		/// Answering No cancels the close and keeps the window open, while Yes lets it close;
		/// neither answer is asked after a successful registration.
		/// </summary>
		private void TreatUnregisterBoxClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{

			if( !bRegistered )
			{
				MessageBoxResult result = MessageBox.Show("\n" + "Access without registration is restricted in time !", "Warning!", MessageBoxButton.YesNo ,MessageBoxImage.Asterisk);

				switch( result )
				{
					case MessageBoxResult.No:
						e.Cancel = true;
						break;
				}

				alreadydisplayed = false;

			}

		}


		/// <summary>
		/// A second instance created while the flag is set returns at once, leaving its content
		/// uninitialised. Otherwise the registry mode value is forced to NO, so an earlier YES is
		/// overwritten each time the window opens. Registry errors are swallowed, and the root key
		/// handle is closed in finally.
		/// </summary>
		public Registration()
		{

			if( alreadydisplayed )
			{
				return;
			}

			alreadydisplayed = true;
			this.InitializeComponent();

			RegistryKey pkKey1 = Registry.CurrentUser;

			try
			{
				RegistryKey pkKeys = pkKey1.OpenSubKey("Software\\Bridelix", true);

				if( pkKeys == null )
				{
					pkKeys = pkKey1.CreateSubKey( "Software\\Bridelix" );

				}

				pkKeys.SetValue("HKLM_Bridelix_MODE", "NO");

			}
			catch( Exception )
			{
			}
			finally
			{
				pkKey1.Close();
			}
		}

		/// <summary>
		/// Returns 1 when every group matches the serial, -2 when the serial holds fewer than five
		/// letters A–Z, and -3 on a wrong length or any group mismatch.
		/// </summary>
		protected Int32 CheckKeyChecksum34(String strCleRecue, String strIdErgo)
		{
			int i = 0;

			// Tables 1 to 4 have no 'I' or 'O', so these letters are read as the digits 1 and 0
			// before lookup.
			strIdErgo = strIdErgo.Replace('O','0');

			strIdErgo = strIdErgo.Replace('I','1');

			String StrBridelixSerial = string.Empty;

			for(i = 0; i < strCleRecue.Length; i++)
			{
				int ch = strCleRecue[i];

				if((ch >= 'A') && (ch <= 'Z'))
				{
					StrBridelixSerial += strCleRecue[i].ToString();
				}
			}

			// Five letters anywhere in the string also guarantee that indexes 0 to 4 exist for the
			// loop below. That loop reads the raw first five characters, not the filtered letters.
			if(StrBridelixSerial.Length < 5)
			{
				return ( -2 );
			}

			double fiSerial = 0;

			// Serie
			for(i = 0; i < 5; i++)
			{
				// Builds the base-26 value with the first character most significant: "AAAAB"
				// gives 1 and "BAAAA" gives 26^4 = 456976. The largest value, for "ZZZZZ", is
				// 11881375, below 2^24, so a double holds it exactly.
				fiSerial *= 26.0;
				int Code_serie = (strCleRecue[i] - 'A');
				fiSerial += Code_serie;
			}

			// The four groups sit at 0–4, 6–10, 12–16 and 18–22; the characters at 5, 11 and 17
			// are never read, so any separator is accepted.
			if(strIdErgo.Length != 23)
			{
				return ( -3 );
			}

			double fiIdErgo = 0;

			// Ergo1
			for(i = 4; i >= 0; i--)
			{
				// Walking from index 4 down to 0 makes the group's first character the least
				// significant base-34 digit. A serial value of 1 needs the table's index-1 symbol
				// first and index-0 symbols in the other four places.
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;
				while((j < 34) && (Cle_enr1[j] != c))
				{
					j++;

				}
				fiIdErgo *= 34.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			// Ergo2
			fiIdErgo = 0;

			// Same decoding with the second table; every group must decode to the same serial
			// value.
			for(i = 10; i >= 6; i--)
			{
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;
				while((j < 34) && (Cle_enr2[j] != c))
				{
					j++;
				}
				fiIdErgo *= 34.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			// Ergo3
			fiIdErgo = 0;

			for(i = 16; i >= 12; i--)
			{
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;

				while((j < 34) && (Cle_enr3[j] != c))
				{
					j++;
				}

				fiIdErgo *= 34.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			// Ergo4
			fiIdErgo = 0;

			for(i = 22; i >= 18; i--)
			{
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;

				while((j < 34) && (Cle_enr4[j] != c))
				{
					j++;
				}

				fiIdErgo *= 34.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			return 1;
		}

		/// <summary>
		/// Same shape as CheckKeyChecksum34, but in base 36 with tables 5 to 8 and no 'I'/'O'
		/// replacement. The click handler treats a match here as a rejection.
		/// </summary>
		protected Int32 CheckKeyChecksum36(String strCleRecue, String strIdErgo)
		{
			String StrBridelixSerial = string.Empty;

			int i = 0;

			for(i = 0; i < strCleRecue.Length; i++)
			{
				int ch = strCleRecue[i];

				if((ch >= 'A') && (ch <= 'Z'))
				{
					StrBridelixSerial += strCleRecue[i].ToString();
				}
			}

			if(StrBridelixSerial.Length < 5)
			{
				return ( -2 );
			}

			double fiSerial = 0;

			// Serie
			for(i = 0; i < 5; i++)
			{
				fiSerial *= 26.0;
				int Code_serie = (strCleRecue[i] - 'A');
				fiSerial += Code_serie;
			}

			if(strIdErgo.Length != 23)
			{
				return ( -3 );
			}

			double fiIdErgo = 0;

			// Ergo1
			for(i = 4; i >= 0; i--)
			{
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;
				while((j < 36) && (Cle_enr5[j] != c))
				{
					j++;
				}
				// Each group reaches at most 36^5 - 1 = 60466175, which is still exact in a
				// double.
				fiIdErgo *= 36.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			// Ergo2
			fiIdErgo = 0;

			for(i = 10; i >= 6; i--)
			{
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;
				while((j < 36) && (Cle_enr6[j] != c))
				{
					j++;
				}
				fiIdErgo *= 36.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			// Ergo3
			fiIdErgo = 0;

			for(i = 16; i >= 12; i--)
			{
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;
				while((j < 36) && (Cle_enr7[j] != c))
				{
					j++;
				}
				fiIdErgo *= 36.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			// Ergo4
			fiIdErgo = 0;

			for(i = 22; i >= 18; i--)
			{
				char c = Convert.ToChar(strIdErgo[i]);

				int j = 0;
				while((j < 36) && (Cle_enr8[j] != c))
				{
					j++;
				}
				fiIdErgo *= 36.0;
				fiIdErgo += j;
			}

			if(fiIdErgo != fiSerial)
			{
				return ( -3 );
			}

			return 1;
		}

		/// <summary>
		/// KeyInput carries the serial read in base 26, and CodeInput carries the 23-character
		/// code. Both are upper-cased and trimmed, so lower-case input and surrounding spaces are
		/// accepted.
		/// </summary>
		private void cmdRedCanC_Click(object sender, RoutedEventArgs e)
		{
			if( KeyInput.Text == string.Empty)
			{
				MessageBox.Show("\n" + "Please fill in the Identification Code !", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			if( CodeInput.Text == string.Empty)
			{
				MessageBox.Show("\n" + "Please fill in the Serial Number !", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			String serial_number = KeyInput.Text;

			serial_number = serial_number.ToUpper();
			serial_number = serial_number.Trim();

			String serial_number_erg  = CodeInput.Text;

			serial_number_erg = serial_number_erg.ToUpper();
			serial_number_erg = serial_number_erg.Trim();

			// The 34-symbol result is computed first but reported only after the 36-symbol check,
			// which returns early on a match.
			Int32 iResult = CheckKeyChecksum34(serial_number, serial_number_erg);

			if(CheckKeyChecksum36(serial_number, serial_number_erg) == 1)
			{
				MessageBox.Show("\n" + "Invalid Time Configuration Code !", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			switch( iResult )
			{
				case  0:
					break;

				case -1:
					MessageBox.Show("\n" + "Invalid Microinterface Serial Number !", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
					break;

				case -2:
					MessageBox.Show("\n" + "Invalid Identification Code !", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
					break;

				case -3:
					MessageBox.Show("\n" + "Serial Numbers Don't match !", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
					break;

				// On success this writes YES and sets bRegistered before Shutdown, so the closing
				// handler no longer prompts, and it clears AppState.IsRetryEnabled. A registry
				// failure skips both the message and the shutdown.
				case 1:
					RegistryKey pkKey1 = Registry.CurrentUser;

					try
					{
						RegistryKey pkKeys = pkKey1.OpenSubKey("Software\\Bridelix", true);

						if( pkKeys == null )
						{
							pkKeys = pkKey1.CreateSubKey( "Software\\Bridelix" );
						}

						pkKeys.SetValue("HKLM_Bridelix_MODE", "YES");

						MessageBox.Show("\n" + "Success of the registration ! \n\n Please restart CLIP !", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
						bRegistered = true;

						AppState.IsRetryEnabled = false;
						Application.Current.Shutdown();

					}
					catch(Exception )
					{

					}
					finally
					{
						pkKey1.Close();
					}

					break;
			}
		}

		/// <summary>
		/// Only shows a fixed message; nothing is written or closed.
		/// </summary>
		private void cmdCancelCDEFea_Click(object sender, RoutedEventArgs e)
		{
			MessageBox.Show("\n" + "www.diag-vendor.example", "Warning!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}
	}
}
