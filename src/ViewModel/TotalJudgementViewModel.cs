/*
 * Shows a pass/fail judgement for four blocks and their combined result, keeping each block's
 * colour, name and OK/NG text in step with the shared MainScreenViewModel.LoggingCSV object. A
 * background task started in the constructor polls the four block lists every 5 ms. It evaluates
 * each list through CaculationTolerance.Instance and writes the colour and name properties plus
 * that block's evaluation string. Every ColorBlockN setter also raises a change for ColorTotal,
 * whose getter derives the total colour and writes the total status. The block commands open a
 * tolerance-settings MDI child for the chosen block, guarded by four public flags that are all set
 * when one opens.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using SyveDex.Logging.models;
using System.Threading.Tasks;
using SyveDex.Logging.command;
using SyveDex.Logging.Utilities;
using SyveDex.View.SubWindows;
using System.Windows;
using SyveDex.Utilities;
using WPF.MDI;

namespace SyveDex.ViewModel
{
	public class TotalJudgementViewModel : BaseViewModel
	{
		/// <summary>
		/// Colours are hex strings: #109446 marks OK (green) and #A50701 marks NG (red), as the
		/// region label in the polling loop says; ColorTotal compares against the exact green
		/// string.
		/// </summary>
		private string _ColorBlock1;
		private string _ColorBlock2;
		private string _ColorBlock3;
		private string _ColorBlock4;
		private string _ColorTotal;

		private string _NameBlock1;
		private string _NameBlock2;
		private string _NameBlock3;
		private string _NameBlock4;

		private string _StatusTotal;

		/// <summary>
		/// Set true together by TotalJudgmentLoad when any block's settings window opens; while a
		/// flag is true, its block command returns without opening anything.
		/// </summary>
		public bool block1Setting = false;
		public bool block2Setting = false;
		public bool block3Setting = false;
		public bool block4Setting = false;

		/// <summary>
		/// Localized strings for SplashScreen.LanguageTag; fetched again on every
		/// TotalJudgmentLoad, so the window title follows the current language.
		/// </summary>
		private ResourceDictionary resDic;

		/// <summary>
		/// Each block colour setter also raises ColorTotal so a bound view re-reads that getter,
		/// which is where the total is recomputed.
		/// </summary>
		public string ColorBlock1
		{
			get => _ColorBlock1;
			set
			{
				_ColorBlock1 = value;
				OnPropertyChanged("ColorBlock1");
				OnPropertyChanged("ColorTotal");
			}
		}
		public string ColorBlock2
		{
			get => _ColorBlock2;
			set
			{
				_ColorBlock2 = value;
				OnPropertyChanged("ColorBlock2");
				OnPropertyChanged("ColorTotal");
			}
		}
		public string ColorBlock3
		{
			get => _ColorBlock3;
			set
			{
				_ColorBlock3 = value;
				OnPropertyChanged("ColorBlock3");
				OnPropertyChanged("ColorTotal");
			}
		}
		public string ColorBlock4
		{
			get => _ColorBlock4;
			set
			{
				_ColorBlock4 = value;
				OnPropertyChanged("ColorBlock4");
				OnPropertyChanged("ColorTotal");
			}
		}

		public string NameBlock1
		{
			get => _NameBlock1;
			set
			{
				_NameBlock1 = value;
				OnPropertyChanged("NameBlock1");
			}
		}
		public string NameBlock2
		{
			get => _NameBlock2;
			set
			{
				_NameBlock2 = value;
				OnPropertyChanged("NameBlock2");
			}
		}
		public string NameBlock3
		{
			get => _NameBlock3;
			set
			{
				_NameBlock3 = value;
				OnPropertyChanged("NameBlock3");
			}
		}
		public string NameBlock4
		{
			get => _NameBlock4;
			set
			{
				_NameBlock4 = value;
				OnPropertyChanged("NameBlock4");
			}
		}

		/// <summary>
		/// Derived rather than stored: the getter returns green only when all four block colours
		/// equal #109446 exactly, otherwise red, and every read also writes
		/// EvaluationToleranceTotal and StatusTotal. Example: green, green, red, green yields
		/// #A50701 and NG. A value given to the setter is overwritten at the next read, so the
		/// setter only serves to raise the notification.
		/// </summary>
		public string ColorTotal
		{
			get
			{
				if (ColorBlock1 == "#109446" && ColorBlock2 == "#109446" && ColorBlock3 == "#109446" && ColorBlock4 == "#109446")
				{
					_ColorTotal = "#109446";
					MainScreenViewModel.LoggingCSV.EvaluationToleranceTotal = "OK";
					StatusTotal = "OK";
				}
				else
				{
					_ColorTotal = "#A50701";
					MainScreenViewModel.LoggingCSV.EvaluationToleranceTotal = "NG";
					StatusTotal = "NG";
				}
				return _ColorTotal;
			}
			set
			{
				_ColorTotal = value;
				OnPropertyChanged("ColorTotal");
			}
		}

		public string StatusTotal
		{
			get => _StatusTotal;
			set
			{
				_StatusTotal = value;
				OnPropertyChanged("StatusTotal");
			}
		}

		public ICommand CommandBlock1 { get; set; }
		public ICommand CommandBlock2 { get; set; }
		public ICommand CommandBlock3 { get; set; }
		public ICommand CommandBlock4 { get; set; }

		public TotalJudgementViewModel()
		{
			ColorBlock1 = "#109446";
			ColorBlock2 = "#109446";
			ColorBlock3 = "#109446";
			ColorBlock4 = "#109446";
			ColorTotal = "#109446";

			NameBlock1 = "Block 1";
			NameBlock2 = "Block 2";
			NameBlock3 = "Block 3";
			NameBlock4 = "Block 4";

			// Polling loop on a task that never ends: every 5 ms it re-evaluates each block whose
			// list is non-null, so the view follows changes in LoggingCSV without any event. An
			// exception is logged and the next pass continues; a null list leaves that block's
			// previous colour and name as they were.
			Task task = new Task(() =>
			{
				while (true)
				{
					try
					{
						#region OK (Green), NG (Red)

						if (MainScreenViewModel.LoggingCSV.Block1List != null)
						{
							// Both branches set the name the same way; only the colour and
							// evaluation text depend on the result. A null NameBlock1 keeps the
							// current name, while an empty one falls back to the default label.
							if (CaculationTolerance.Instance.EvaluationTolerance(MainScreenViewModel.LoggingCSV.Block1List) == UtilityLogging.CheckToleranceOK)
							{
								ColorBlock1 = "#109446";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock1 = "OK";

								if (MainScreenViewModel.LoggingCSV.NameBlock1 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock1.ToString()))
									{
										NameBlock1 = "Block 1";
									}
									else
									{
										NameBlock1 = MainScreenViewModel.LoggingCSV.NameBlock1.ToString();
									}
								}
							}
							else
							{
								ColorBlock1 = "#A50701";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock1 = "NG";

								if (MainScreenViewModel.LoggingCSV.NameBlock1 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock1.ToString()))
									{
										NameBlock1 = "Block 1";
									}
									else
									{
										NameBlock1 = MainScreenViewModel.LoggingCSV.NameBlock1.ToString();
									}
								}
							}
						}

						// Blocks 2 to 4 repeat the block 1 logic with their own list, name and
						// evaluation fields.
						if (MainScreenViewModel.LoggingCSV.Block2List != null)
						{
							if (CaculationTolerance.Instance.EvaluationTolerance(MainScreenViewModel.LoggingCSV.Block2List) == UtilityLogging.CheckToleranceOK)
							{
								ColorBlock2 = "#109446";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock2 = "OK";

								if (MainScreenViewModel.LoggingCSV.NameBlock2 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock2.ToString()))
									{
										NameBlock2 = "Block 2";
									}
									else
									{
										NameBlock2 = MainScreenViewModel.LoggingCSV.NameBlock2.ToString();
									}
								}
							}
							else
							{
								ColorBlock2 = "#A50701";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock2 = "NG";

								if (MainScreenViewModel.LoggingCSV.NameBlock2 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock2.ToString()))
									{
										NameBlock2 = "Block 2";
									}
									else
									{
										NameBlock2 = MainScreenViewModel.LoggingCSV.NameBlock2.ToString();
									}
								}
							}
						}

						if (MainScreenViewModel.LoggingCSV.Block3List != null)
						{
							if (CaculationTolerance.Instance.EvaluationTolerance(MainScreenViewModel.LoggingCSV.Block3List) == UtilityLogging.CheckToleranceOK)
							{
								ColorBlock3 = "#109446";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock3 = "OK";

								if (MainScreenViewModel.LoggingCSV.NameBlock3 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock3.ToString()))
									{
										NameBlock3 = "Block 3";
									}
									else
									{
										NameBlock3 = MainScreenViewModel.LoggingCSV.NameBlock3.ToString();
									}
								}
							}
							else
							{
								ColorBlock3 = "#A50701";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock3 = "NG";

								if (MainScreenViewModel.LoggingCSV.NameBlock3 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock3.ToString()))
									{
										NameBlock3 = "Block 3";
									}
									else
									{
										NameBlock3 = MainScreenViewModel.LoggingCSV.NameBlock3.ToString();
									}
								}
							}
						}

						if (MainScreenViewModel.LoggingCSV.Block4List != null)
						{
							if (CaculationTolerance.Instance.EvaluationTolerance(MainScreenViewModel.LoggingCSV.Block4List) == UtilityLogging.CheckToleranceOK)
							{
								ColorBlock4 = "#109446";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock4 = "OK";

								if (MainScreenViewModel.LoggingCSV.NameBlock4 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock4.ToString()))
									{
										NameBlock4 = "Block 4";
									}
									else
									{
										NameBlock4 = MainScreenViewModel.LoggingCSV.NameBlock4.ToString();
									}
								}
							}
							else
							{
								ColorBlock4 = "#A50701";
								MainScreenViewModel.LoggingCSV.EvaluationToleranceBlock4 = "NG";

								if (MainScreenViewModel.LoggingCSV.NameBlock4 != null)
								{
									if (string.IsNullOrEmpty(MainScreenViewModel.LoggingCSV.NameBlock4.ToString()))
									{
										NameBlock4 = "Block 4";
									}
									else
									{
										NameBlock4 = MainScreenViewModel.LoggingCSV.NameBlock4.ToString();
									}
								}
							}
						}

						#endregion
					}
					catch (Exception ex)
					{
						_logger.Error("ActionLogging " + ex.Message);
					}
					System.Threading.Thread.Sleep(5);
				}
			});
			task.Start();

			resDic = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);

			// Each block command opens that block's settings window unless its flag is set; since
			// TotalJudgmentLoad sets all four, one open settings window stops the others from
			// opening.
			CommandBlock1 = new RelayCommand<object>((p) => { return true; }, (p) =>
			{
				try
				{
					if (block1Setting) return;

					TotalJudgmentLoad(p, 1);
				}
				catch (Exception ex)
				{
					_logger.Error("CommandBlock1 " + ex.Message);
				}
			});

			CommandBlock2 = new RelayCommand<object>((p) => { return true; }, (p) =>
			{
				if (block2Setting) return;

				TotalJudgmentLoad(p, 2);
			});

			CommandBlock3 = new RelayCommand<object>((p) => { return true; }, (p) =>
			{
				if (block3Setting) return;

				TotalJudgmentLoad(p, 3);
			});

			CommandBlock4 = new RelayCommand<object>((p) => { return true; }, (p) =>
			{
				if (block4Setting) return;

				TotalJudgmentLoad(p, 4);
			});

		}

		/// <summary>
		/// Opens the settings window for block 1 to 4 inside the main screen's MDI container. The
		/// parameter must be the TotalJudgement view, whose window is cast to MainScreen to reach
		/// ParentWindows.Container. The child is 550 by 400 and is centred by subtracting half its
		/// size from the container's centre: a 1200 by 800 container gives position (325, 200). A
		/// block number outside 1 to 4 matches no case, so the child is still added but has no
		/// content.
		/// </summary>
		void TotalJudgmentLoad(object p, int block)
		{
			resDic = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SplashScreen.LanguageTag);

			if (p != null)
			{
				TotalJudgement TotalJudgement = p as TotalJudgement;
				MainScreen oMainScreen = (MainScreen)Window.GetWindow(TotalJudgement);

				DependencyObject parent = TotalJudgement.Parent;
				while (!(parent is UserControl) && LogicalTreeHelper.GetParent(parent) != null)
				{
					parent = LogicalTreeHelper.GetParent(parent);
				}
				MdiChild subWindow = (MdiChild)((FrameworkElement)(parent)).TemplatedParent;

				MdiContainer mdiContainer = oMainScreen.ParentWindows.Container;
				try
				{
					if (oMainScreen != null)
					{
						// The title joins a localized resource string with this label, so block
						// 3's title ends in -Block 3.
						string nameBlock = "Block " + block.ToString();
						MdiChild mdiChildBlockSetting = new MdiChild
						{
							Title = resDic["296_SubWindowTolerance_15"].ToString() + "-" + nameBlock,
							Width = 550,
							Height = 400,
							MaximizeBox = false,
							Resizable = false,
							Position = new Point((mdiContainer.ActualWidth / 2) - 275, (mdiContainer.ActualHeight / 2) - 200)
						};

						// All four flags are set, not only the chosen block's, so while they stay
						// true none of the block commands opens another settings window.
						block1Setting = true;
						block2Setting = true;
						block3Setting = true;
						block4Setting = true;

						switch (block)
						{
							case 1:
								// Each block view is constructed with this view model.
								mdiChildBlockSetting.Content = new TotalJudgementBlock1(this);
								break;
							case 2:
								mdiChildBlockSetting.Content = new TotalJudgementBlock2(this);
								break;
							case 3:
								mdiChildBlockSetting.Content = new TotalJudgementBlock3(this);
								break;
							case 4:
								mdiChildBlockSetting.Content = new TotalJudgementBlock4(this);
								break;
						}

						oMainScreen.ParentWindows.Container.Children.Add(mdiChildBlockSetting);

					}
				}
				catch (Exception ex)
				{
					_logger.Error("Total Judgement Setting " + ex.Message);
				}
			}
		}

	}
}
