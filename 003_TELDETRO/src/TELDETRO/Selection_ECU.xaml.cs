/*
 * Hub page whose buttons each lead to another page. Every target follows one pattern: when
 * AppState.MustConnectInterface is false the page navigates straight to it, otherwise it stores
 * the target in AppState.PendingPage and navigates to ChoixTechno. Actions that need detection
 * results first check AppState.EcusDetected or look for the BSI device in AppState.Ecus. On a Yes
 * to the detection question, they route through Retour_Connecteur. On load the page can clear the
 * back stack, closes the shared database reader and connection, and starts a timer that sweeps the
 * progress bar back and forth.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TELDETRO
{
	/// <summary>
	/// Interaction logic for selection_ECU.xaml
	/// </summary>
	public partial class Selection_ECU : Page
	{
		/// <summary>
		/// Given to the constructor; when true, Page_Loaded empties the navigation back stack so
		/// Back cannot return to earlier pages.
		/// </summary>
		private bool _purge_historique;

		/// <summary>
		/// Direction of the progress bar sweep: true climbs and false falls.
		/// </summary>
		private bool _IncrementBar = true;

		private DispatcherTimer _timer;

		public Selection_ECU(bool purge_historique)
		{
			InitializeComponent();

			_purge_historique = purge_historique;
			// Each load starts a new timer: the one of the load being left stops with it.
			Unloaded += delegate { _timer.Stop(); };
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// RemoveBackEntry returns null once the journal is empty, which ends the loop.
			if( _purge_historique )
			{
				while( this.NavigationService.RemoveBackEntry() != null );
			}

			// Each 200 ms tick moves the bar 5 points, so a full sweep from 0 to 100 takes 20
			// ticks, about 4 seconds.
			_timer = new DispatcherTimer();

			_timer.Tick      += new EventHandler(Timer_Tick);
			_timer.Interval   = new TimeSpan(0, 0, 0, 0, 200);
			_timer.Start();

			// Failures while closing are ignored, so a reader or connection that is missing or
			// already closed does not stop the page from loading.
			try
			{
				AppState.DbReader.Close();
			}
			catch
			{

			}

			try
			{
				AppState.DbConnection.Close();
			}
			catch
			{

			}
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// Trace from 95: one tick gives 100, the next only flips the direction, and the one
			// after gives 95, so each end is held for one extra tick.
			if( _IncrementBar )
			{
				if(ProgressBar.Value < 100)
				{
					ProgressBar.Value += 5;

				}
				else
				{
					_IncrementBar = false;

				}
			}
			else
			{
				if(ProgressBar.Value > 0)
				{
					ProgressBar.Value -= 5;

				}
				else
				{
					_IncrementBar = true;

				}
			}
			// Asks WPF to re-evaluate command CanExecute states on every tick.
			CommandManager.InvalidateRequerySuggested();
		}

		private void cmdCalibrationCamera_Click(object sender, RoutedEventArgs e)
		{
			// Each action logs a three-line header of separator, title and separator before
			// navigating.
			AppState.AppendLog(Global.CameraCalibrationSeparator, false);
			AppState.AppendLog(Global.CameraCalibrationTitle, false);
			AppState.AppendLog(Global.CameraCalibrationSeparator, false);


			if( AppState.MustConnectInterface == false )
			{
				Page_redirection redirection = new Page_redirection(false, Global.CameraCalibration);
				this.NavigationService.Navigate(redirection);

			}
			else
			{
				// The chosen page is parked in AppState.PendingPage, and ChoixTechno is shown in
				// its place.
				Page_redirection redirection = new Page_redirection(true,Global.CameraCalibration);
				AppState.PendingPage      = redirection;
				ChoixTechno F = new ChoixTechno();
				this.NavigationService.Navigate(F);
			}
		}

		private void cmdCalibrationRadar_Click(object sender, RoutedEventArgs e)
		{
			AppState.AppendLog(Global.RadarCalibrationSeparator, false);
			AppState.AppendLog(Global.RadarCalibrationTitle, false);
			AppState.AppendLog(Global.RadarCalibrationSeparator, false);


			if( AppState.MustConnectInterface == false )
			{
				Page_redirection redirection = new Page_redirection(false,Global.RadarCalibration);
				this.NavigationService.Navigate(redirection);

			}
			else
			{
				Page_redirection redirection = new Page_redirection(true, Global.RadarCalibration);
				AppState.PendingPage        = redirection;
				ChoixTechno F = new ChoixTechno();
				this.NavigationService.Navigate(F);
			}
		}

		private void cmdInstallationCumin_Click(object sender, RoutedEventArgs e)
		{
			// BsiDetecte guarantees a BSI entry exists, so the do-while below stops on the first
			// matching entry instead of running past the list.
			if( !BsiDetecte() )
			{
				return;
			}

			int i = -1;

			do
			{
				i ++;

			}while(string.Compare(AppState.Ecus[i].GetDeviceName(), Global.BsiDeviceName) != 0);

			// Copies the BSI entry's addresses, request, answer and protocol fields into AppState.
			// Unlike cmdLectureBsi_Click, it leaves ConnectionMode and CommandBuffer as they were.
			AppState.TesterAddress= AppState.Ecus[i].GetTesterAddress();
			AppState.EcuAddress= AppState.Ecus[i].GetEcuAddress();
			AppState.LastCommand= AppState.Ecus[i].GetIdentificationRequest();
			AppState.LastResponse= AppState.Ecus[i].GetPositiveAnswer();
			AppState.ProtocolName= AppState.Ecus[i].GetStatus();
			AppState.ProtocolLabel= AppState.Ecus[i].GetMode();
			AppState.ProtocolNumber= AppState.Ecus[i].GetProtocolNumber();

			if( AppState.MustConnectInterface == false )
			{
				Entretien entretien = new Entretien(false);
				this.NavigationService.Navigate(entretien);

			}
			else
			{
				Entretien entretien = new Entretien(true);
				AppState.PendingPage = entretien;
				ChoixTechno F = new ChoixTechno();
				this.NavigationService.Navigate(F);
			}

		}

		private void cmdScanner_Click(object sender, RoutedEventArgs e)
		{
			// Before detection has run, a Yes leads to the detection page instead of the menu.
			if( AppState.EcusDetected == false )
			{
				MessageBoxResult answer = MessageBox.Show(Global.DetectionQuestion, Global.WarningCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);

				if( answer != MessageBoxResult.Yes )
				{
					return;
				}

				Retour_Connecteur();

			}
			else
			{
				if( AppState.MustConnectInterface == false )
				{
					Menu_Select_ECU F = new Menu_Select_ECU(false);
					this.NavigationService.Navigate(F);
				}
				else
				{
					Menu_Select_ECU F = new Menu_Select_ECU(true);
					AppState.PendingPage = F;
					ChoixTechno G = new ChoixTechno();
					this.NavigationService.Navigate(G);
				}
			}
		}

		private void cmdLectureBsi_Click(object sender, RoutedEventArgs e)
		{
			if( !BsiDetecte() )
			{
				return;
			}

			int i = -1;

			do
			{
				i ++;

			}while(string.Compare(AppState.Ecus[i].GetDeviceName(), Global.BsiDeviceName) != 0);

			AppState.ConnectionMode = AppState.Ecus[i].GetProtocol();
			AppState.TesterAddress = AppState.Ecus[i].GetTesterAddress();
			AppState.EcuAddress = AppState.Ecus[i].GetEcuAddress();
			AppState.LastCommand = AppState.Ecus[i].GetIdentificationRequest();
			AppState.LastResponse = AppState.Ecus[i].GetPositiveAnswer();
			AppState.ProtocolName = AppState.Ecus[i].GetStatus();
			AppState.ProtocolLabel = AppState.Ecus[i].GetMode();
			AppState.ProtocolNumber = AppState.Ecus[i].GetProtocolNumber();
			AppState.CommandBuffer = AppState.Ecus[i].GetCode();

			AppState.AppendLog(Global.BsiReadingSeparator, false);
			AppState.AppendLog(Global.BsiReadingTitle, false);
			AppState.AppendLog(Global.BsiReadingSeparator, false);


			if( AppState.MustConnectInterface == false )
			{
				BSI_Lecture_Vin F = new BSI_Lecture_Vin(false);
				this.NavigationService.Navigate(F);
			}
			else
			{
				BSI_Lecture_Vin F = new BSI_Lecture_Vin(true);
				AppState.PendingPage = F;
				ChoixTechno G = new ChoixTechno();
				this.NavigationService.Navigate(G);
			}
		}

		private void cmdDetection_Click(object sender, RoutedEventArgs e)
		{
			// Unlike the other handlers, this one goes to detection without asking once detection
			// has run; the question guards only the first detection.
			if( AppState.EcusDetected == false )
			{
				MessageBoxResult answer = MessageBox.Show(Global.DetectionQuestion, Global.WarningCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);

				if( answer != MessageBoxResult.Yes )
				{
					return;
				}
			}

			Retour_Connecteur();
		}

		/// <summary>
		/// Vrai quand la détection a trouvé le BSI; sinon, comme ECU, Tests et Actions avant la
		/// détection : la question, puis Retour_Connecteur.
		/// </summary>
		private bool BsiDetecte()
		{
			// Looks at the ECU list itself rather than AppState.EcusDetected, so a detection that
			// ran without finding the BSI still gets the question.
			if( AppState.Ecus.Exists(ecu => string.Compare(ecu.GetDeviceName(), Global.BsiDeviceName) == 0) )
			{
				return true;
			}

			if( MessageBox.Show(Global.DetectionQuestion, Global.WarningCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes )
			{
				Retour_Connecteur();
			}

			return false;
		}

		/// <summary>
		/// Shared route to DetectionECU for every handler. It logs the detection header first and
		/// honours MustConnectInterface like the other targets.
		/// </summary>
		private void Retour_Connecteur()
		{
			AppState.AppendLog(Global.DetectionSeparator, false);
			AppState.AppendLog(Global.DetectionTitle, false);
			AppState.AppendLog(Global.DetectionSeparator, false);

			if( AppState.MustConnectInterface == false )
			{
				DetectionECU F = new DetectionECU(false);
				this.NavigationService.Navigate(F);
			}
			else
			{
				DetectionECU F = new DetectionECU(true);
				AppState.PendingPage = F;
				ChoixTechno G = new ChoixTechno();
				this.NavigationService.Navigate(G);
			}
		}

		private void cmdTestFonctionnel_Click(object sender, RoutedEventArgs e)
		{
			// Same gate as cmdScanner_Click, leading to Menu_Tests once detection has run.
			if( AppState.EcusDetected == false )
			{
				MessageBoxResult answer = MessageBox.Show(Global.DetectionQuestion, Global.WarningCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);

				if( answer != MessageBoxResult.Yes )
				{
					return;
				}

				Retour_Connecteur();

			}
			else
			{
				if( AppState.MustConnectInterface == false )
				{
					Menu_Tests F = new Menu_Tests(false);
					this.NavigationService.Navigate(F);
				}
				else
				{
					Menu_Tests F = new Menu_Tests(true);
					AppState.PendingPage = F;
					ChoixTechno G = new ChoixTechno();
					this.NavigationService.Navigate(G);
				}
			}
		}

		private void cmdActionsCommendees_Click(object sender, RoutedEventArgs e)
		{
			// Same gate, leading to Menu_Actions.
			if( AppState.EcusDetected == false )
			{
				MessageBoxResult answer = MessageBox.Show(Global.DetectionQuestion, Global.WarningCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);

				if( answer != MessageBoxResult.Yes )
				{
					return;
				}

				Retour_Connecteur();

			}
			else
			{
				if( AppState.MustConnectInterface == false )
				{
					Menu_Actions F = new Menu_Actions(false);
					this.NavigationService.Navigate(F);
				}
				else
				{
					Menu_Actions F = new Menu_Actions(true);
					AppState.PendingPage = F;
					ChoixTechno G = new ChoixTechno();
					this.NavigationService.Navigate(G);
				}
			}
		}
	}
}
