/*
 * Exposes the current robot's state to a bound view: its name, a status line, combined error text,
 * network, battery and protocol flags, and four cleaning commands. The constructor seeds the name
 * and an empty error list, then builds commands whose can-execute checks read the robot's status
 * from RobotManager.Instance.Scope. OnActivated subscribes to scope properties and stores each
 * subscription in bindings, and OnPaused disposes and clears them. Calling OnActivated twice
 * without OnPaused in between registers every handler twice. Any change to a status-related key
 * re-derives RobotStatus through UpdateRobotStatusText. The robot becoming idle starts a firmware
 * check that raises OnFirmwareAvailableEvent.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;

#endregion

namespace TelsaRio.Common.ViewModels.Base
   {
   public class RobotBaseViewModel
      {
      // attribute handling for propertychange
      public event PropertyChangedEventHandler PropertyChanged;
      public string RobotName
         {
         get { return _robotName; }
         private set
            {
            _robotName = value;
            NotifyPropertyChanged("RobotName");
            }
         }

      public virtual string RobotStatus
         {
         get { return _robotStatus; }
         private set
            {
            _robotStatus = value;
            NotifyPropertyChanged("RobotStatus");
            }
         }

      /// <summary>
      /// Built fresh on each read: a localized heading and one line per robot error, then the
      /// network, low-battery and protocol texts. Each later part gets a leading newline only when
      /// text already precedes it. Example: errors ["A"] plus a network error gives heading +
      /// "\nA\n" + NetworkErrorText. With nothing set, it returns an empty string.
      /// </summary>
      public string ErrorMessages
         {
         get
            {
            string errorMessages = string.Empty;

            if (RobotErrors.Any())
               {
               errorMessages += Language.Get("RobotStatus_Error");

               foreach (string error in RobotErrors)
                  {
                  errorMessages = errorMessages + "\n" + error;
                  }
               }

            if (NetworkError)
               {
               if (!string.IsNullOrEmpty(errorMessages))
                  {
                  errorMessages += "\n";
                  }
               errorMessages += NetworkErrorText;
               }

            if (LowBattery)
               {
               if (!string.IsNullOrEmpty(errorMessages))
                  {
                  errorMessages += "\n";
                  }
               errorMessages += LowBatteryText;
               }

            // Reads the scope directly, not the cached IsProtocolIncompatible property, so it
            // reflects the scope even before that subscription has fired.
            if (RobotManager.Instance.Scope.IsProtocolIncompatible)
               {
               if (!string.IsNullOrEmpty(errorMessages))
                  {
                  errorMessages += "\n";
                  }
               errorMessages += RobotManager.Instance.Scope.IsProtocolIncompatibleText;
               }

            return errorMessages;
            }
         }

      public bool NetworkError
         {
         get { return _noInternet; }
         private set
            {
            _noInternet = value;
            NotifyPropertyChanged("NetworkError");
            }
         }

      public string NetworkErrorText
         {
         get { return _noInternetText; }
         private set
            {
            _noInternetText = value;
            NotifyPropertyChanged("NetworkErrorText");
            }
         }

      public List<string> RobotErrors
         {
         get { return _robotErrors; }
         private set
            {
            _robotErrors = value;
            NotifyPropertyChanged("RobotErrors");
            }
         }

      public bool LowBattery
         {
         get { return _lowBattery; }
         private set
            {
            _lowBattery = value;
            NotifyPropertyChanged("LowBattery");
            }
         }

      public string LowBatteryText
         {
         get { return _lowBatteryText; }
         private set
            {
            _lowBatteryText = value;
            NotifyPropertyChanged("LowBatteryText");
            }
         }

      public bool IsProtocolIncompatible
         {
         get { return _isProtocolIncompatible; }

         private set
            {
            _isProtocolIncompatible = value;
            NotifyPropertyChanged(nameof(IsProtocolIncompatible));
            }
         }

      public string IsProtocolIncompatibleText
         {
         get
            {
            return RobotManager.Instance.Scope.IsProtocolIncompatibleText;
            }
         }

      public RelayCommand PlayCommand { get; }
      public RelayCommand PauseCommand { get; }
      public RelayCommand CancelCommand { get; }
      public RelayCommand ReturnCommand { get; }


      /// <summary>
      /// True only when the scope is available and the robot is Charging or Sleeping; every other
      /// status gives false.
      /// </summary>
      public bool IsIdle { get 
            {
            if (!RobotManager.Instance.Scope.IsAvailable)
               {
               return false;
               }
            switch (RobotManager.Instance.Scope.Data.RobotStatus)
               {
               case TelsaRio.Common.Common.RobotStatus.Charging:
               case TelsaRio.Common.Common.RobotStatus.Sleeping:
                  return true;
               }
            return false;
            } }
      /// <summary>
      /// Each subscription goes into bindings so that OnPaused can dispose it.
      /// </summary>
      public virtual void OnActivated()
         {
            var scope = RobotManager.Instance.Scope;
         scope.firstNotAvailableTimeStamp = DateTime.Now;
         // A change of robot id only re-raises notifications through RobotChanged; the values
         // themselves come from the other subscriptions.
         bindings.Add(new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope, p => p.RobotId).OnUpdate(value =>
             {
                RobotChanged();

             }));

         bindings.Add(new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope, p => p.RobotName).OnUpdate(value =>
             {
                RobotName = value;
             }));

         bindings.Add(new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope, p => p.DashboardStatusTextKey).OnUpdate(value =>
             {
                // Must be computed before NetworkError is overwritten. It is true only on the
                // transition from a network error to a non-blank key. Example: NetworkError true
                // with new value "X" gives NoInternetWas true, then NetworkError false, and
                // BackOnline runs after the status text is updated.
                bool NoInternetWas = NetworkError && !string.IsNullOrWhiteSpace(value);

                // A blank or missing dashboard key is what marks a network error.
                NetworkError = string.IsNullOrWhiteSpace(value);

                if (NetworkError)
                    {
                        ConsoleEx.Log("NetworkError: " + RobotManager.Instance.Scope.IsNotAvailableReason());
                    }

                NetworkErrorText = NetworkError ? Language.Get("NoContact_ErrorText") : "";

                UpdateRobotStatusText();


                if (NoInternetWas)
                   {
                   BackOnline();
                   }
             }));

         bindings.Add(new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope, p => p.CleaningCommandTextKey).OnUpdate(value =>
             {
                UpdateRobotStatusText();
             }));

         // Re-derives the status so the upgrade progress suffix follows each progress update.
         bindings.Add(RobotManager.Instance.Scope.Subscribe().ToProperty(context => context.UpgradeProgressString).OnUpdate(
             newValue =>
                 {
                UpdateRobotStatusText();                    
                 }));

         bindings.Add(new PropertySubscriber<RobotScope, BatteryStatus>(RobotManager.Instance.Scope, p => p.Data.BatteryStatus).OnUpdate(value =>
             {
                LowBattery = value.IsTooLow();
                LowBatteryText = value.LocalizedText();
             }));

            bindings.Add(new PropertySubscriber<RobotScope, bool>(RobotManager.Instance.Scope, p => p.IsProtocolIncompatible).OnUpdate(value =>
            {
               IsProtocolIncompatible = value;
            }));

            bindings.Add(new PropertySubscriber<RobotScope, bool> (RobotManager.Instance.Scope, p => p.IsIdle).OnUpdate(value =>
           {
              // The handler also fires when the robot stops being idle, but the check runs only on
              // entering idle with a battery that is not low.
              if (value && (!RobotManager.Instance.IsBatteryLow()))
              {
                 CheckFirmwareUpgrade();
              }
           }));

         bindings.Add(new PropertySubscriber<RobotScope, MessageList>(RobotManager.Instance.Scope, p => p.Data.MessageList).OnUpdate(value =>
             {

                // A null list clears earlier errors rather than keeping them.
                if (value == null)
                   {
                   RobotErrors = new List<string>();
                   return;
                   }
                RobotErrors = value.Messages.Select(
                             m =>
                                {
                                   int errorCode = m.InternalErrorID;
                                   // IDs 10030 to 10041 inclusive share the text key of 10026, so
                                   // 10035 becomes "Error_10026". Any other ID maps directly to
                                   // "Error_<id>".
                                   if (errorCode >= 10030 && errorCode <= 10041) errorCode = 10026;
                                   return Language.Get("Error_" + errorCode.ToString());
                                }).ToList();
             }));
      }

      /// <summary>
      /// Fire-and-forget from the idle handler; the event is raised only when TryCheckForFirmware
      /// returns true.
      /// </summary>
      private async void CheckFirmwareUpgrade()
         {
         if (await SharedDataManager.TryCheckForFirmware())
            {
            OnFirmwareAvailableEvent();
            }
         }

      /// <summary>
      /// Precedence: first, a sleeping robot with a too-low battery shows the battery text. Next, a
      /// non-null cleaning command key wins. Otherwise the dashboard key applies, replaced by the
      /// first message's error when the status is Error. Upgrade progress is then appended.
      /// Example: status FWUpgrade, key K and progress "40%" while connected and available give
      /// Language.Get(K) + " 40%".
      /// </summary>
      private void UpdateRobotStatusText()
         {
         var scope = RobotManager.Instance.Scope;

         string robotStatusText;

         // Checked before the command key, so the low-battery text wins even while a command text
         // is pending.
         if (scope.Data.RobotStatus == TelsaRio.Common.Common.RobotStatus.Sleeping && scope.Data.BatteryStatus.IsTooLow())
            {
            RobotStatus = scope.Data.BatteryStatus.LocalizedText();
            return;
            }

         if (scope.CleaningCommandTextKey != null)
            {
            RobotStatus = Language.Get(scope.CleaningCommandTextKey);
            return;
            }

         robotStatusText = Language.Get(scope.DashboardStatusTextKey);

         // Only the first message is shown, with the same ID grouping as the error list.
         if (scope.Data.RobotStatus == TelsaRio.Common.Common.RobotStatus.Error && scope.Data.MessageList != null && scope.Data.MessageList.Messages.Any())
            {
            int errorCode = scope.Data.MessageList.Messages[0].InternalErrorID;
            if (errorCode >= 10030 && errorCode <= 10041) errorCode = 10026;

            robotStatusText = Language.Get("Error_" + errorCode.ToString());
            }

         // Progress is appended only while the robot is both connected and available.
         if (scope.IsConnected && scope.IsAvailable)
            {
            if (scope.Data.RobotStatus == TelsaRio.Common.Common.RobotStatus.FWUpgrade)
               {
               robotStatusText += " " + scope.UpgradeProgressString;
               }
            }

         RobotStatus = robotStatusText;
         }

      /// <summary>
      /// The empty initial delegate lets the event be invoked without a null check.
      /// </summary>
      public event Action OnFirmwareAvailableEvent = delegate { };
      /// <summary>
      /// Handlers added here accumulate; OnPaused clears bindings but not this event.
      /// </summary>
      public void OnFirmwareAvailable(Action action)
          {
         OnFirmwareAvailableEvent += action;
          }

      // use to remove all handlers, when view is not active on a robot, otherwice callbacks MAY still be fired
      public virtual void OnPaused()
         {
         bindings.ForEach(b => b.Dispose());
         bindings.Clear();


         } 

      /// <summary>
      /// Failures from SendCommandThrows are written to the console and do not reach the command
      /// that invoked this.
      /// </summary>
      protected async void SendCommand(CleaningCommand command)
         {
         try
            {
            await RobotManager.Instance.SendCommandThrows(command);
            }
         catch (Exception e)
            {
            ConsoleEx.WriteLine(e);
            }
         }
      /// <summary>
      /// Raises notifications only; bound views re-read the current field values, which are not
      /// reloaded here.
      /// </summary>
      public virtual void RobotChanged()
         {
         NotifyPropertyChanged("RobotName");
         NotifyPropertyChanged("RobotStatus");
         NotifyPropertyChanged("LowBattery");
         NotifyPropertyChanged("RobotErrors");
         }

      protected virtual void BackOnline()
         {
         CleanedAreasHandler.Instance.CleanedAreasAvaiable();
         }

      public void NotifyPropertyChanged(string propertyName)
         {
         // Raised only when at least one handler is attached.
         if (PropertyChanged != null)
            {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
         }

      private string _robotName;
      private string _robotStatus;
      private bool _noInternet;
      private string _noInternetText;
      private List<string> _robotErrors;
      private bool _lowBattery;
      private string _lowBatteryText;
      private bool _isProtocolIncompatible;
      /// <summary>
      /// Protected so subclasses can add their own subscriptions, which OnPaused then disposes as
      /// well.
      /// </summary>
      protected readonly List<IDisposable> bindings = new List<IDisposable>();

      /// <summary>
      /// PropertyChanged has no subscribers during construction, so these setters only store
      /// values. Reading the name here lets the view show it before OnActivated.
      /// </summary>
      public RobotBaseViewModel()
         {
         RobotName = RobotManager.Instance.Scope.RobotName;
         NetworkError = false;
         RobotErrors = new List<string>();

         // Play is allowed from paused, pitstop, charging, sleeping and error states. Like the
         // other three commands, it is disabled whenever the scope is unavailable.
         PlayCommand = new RelayCommand(() =>
            {
               SendCommand(CleaningCommand.Play);
            },
            () =>
               {
                  if (!RobotManager.Instance.Scope.IsAvailable)
                     {
                     return false;
                     }
                  switch (RobotManager.Instance.Scope.Data.RobotStatus)
                  {
                     case TelsaRio.Common.Common.RobotStatus.PausedCleaning:
                     case TelsaRio.Common.Common.RobotStatus.PausedSpotCleaning:
                     case TelsaRio.Common.Common.RobotStatus.PausedReturn:
                     case TelsaRio.Common.Common.RobotStatus.PausedReturnForPitstop:
                     case TelsaRio.Common.Common.RobotStatus.Charging:
                     case TelsaRio.Common.Common.RobotStatus.Sleeping:
                     case TelsaRio.Common.Common.RobotStatus.Error:
                     case TelsaRio.Common.Common.RobotStatus.Pitstop:
                        return true;
                  
                     default:
                        return false;
                  }
               });

         // Pause is allowed only while the robot is actively cleaning, spot cleaning or returning.
         PauseCommand = new RelayCommand(() =>
            {
               SendCommand(CleaningCommand.Pause);
            },
            () =>
               {
                  if (!RobotManager.Instance.Scope.IsAvailable)
                     {
                     return false;
                     }
               switch (RobotManager.Instance.Scope.Data.RobotStatus)
               {
                  case TelsaRio.Common.Common.RobotStatus.Cleaning:
                  case TelsaRio.Common.Common.RobotStatus.SpotCleaning:
                  case TelsaRio.Common.Common.RobotStatus.Return:
                  case TelsaRio.Common.Common.RobotStatus.ReturnForPitstop:
                     return true;
                  default:
                     return false;
                  }
               });

         // Cancel sends Stop and is allowed for spot cleaning, paused spot cleaning, paused
         // returns and pitstop, but not for plain Cleaning.
         CancelCommand = new RelayCommand(() =>
            {
               SendCommand(CleaningCommand.Stop);
            },
            () =>
               {
               if (!RobotManager.Instance.Scope.IsAvailable)
                  {
                  return false;
                  }

               switch (RobotManager.Instance.Scope.Data.RobotStatus)
                  {
                  case TelsaRio.Common.Common.RobotStatus.SpotCleaning:
                  case TelsaRio.Common.Common.RobotStatus.PausedSpotCleaning:
                  case TelsaRio.Common.Common.RobotStatus.PausedReturn:
                  case TelsaRio.Common.Common.RobotStatus.PausedReturnForPitstop:
                  case TelsaRio.Common.Common.RobotStatus.Pitstop:
                     return true;
                  default:
                     return false;
                  }
               });

         // Return sends Home and is allowed while cleaning, paused cleaning or sleeping.
         ReturnCommand = new RelayCommand(() =>
            {
               SendCommand(CleaningCommand.Home);
            },
            () =>
               {
               if (!RobotManager.Instance.Scope.IsAvailable)
                  {
                  return false;
                  }
               switch (RobotManager.Instance.Scope.Data.RobotStatus)
                  {
                  case TelsaRio.Common.Common.RobotStatus.Cleaning:
                  case TelsaRio.Common.Common.RobotStatus.PausedCleaning:
                  case TelsaRio.Common.Common.RobotStatus.Sleeping:
                     return true;
               default:
                     return false;
                  }
               });
         }
      }
   }
