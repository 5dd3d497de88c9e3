/*
 * Holds the fields of a new calendar item (date, start and end time, whole-day flag, activity,
 * status, info and remark) for a data form to bind to. Each setter returns early on an equal
 * value; otherwise it stores the value and raises PropertyChanged with its own name, so bound
 * views refresh only on real changes. Setting the start time can also move the end time forward.
 * The attributes set how the DataForm labels and lays out each field.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.Extensions.Annotations;
using Syncfusion.XForms.DataForm;

namespace EvbeVo.v2.Client.ViewModels.Planning
{
	public class NewCalendarItem : INotifyPropertyChanged
	{
		TimeSpan _timeFrom = TimeSpan.FromHours(8);
		string _info = "";
		string _activiteit = "";
		/// <summary>
		/// Today at midnight; built from ticks, so its Kind is Unspecified rather than Local.
		/// </summary>
		DateTime _datum = new DateTime(DateTime.Today.Ticks);
		TimeSpan _timeTill = TimeSpan.FromHours(9);
		/// <summary>
		/// Backs HeleDag; false means the item starts with set times.
		/// </summary>
		bool _doTimeCheck = false;
		string _status = "";
		string _opmerking = "";

		[DisplayOptions(ShowLabel = false)]
		[ReadOnly(true)]
		public string Info
		{
			get { return _info; }
			set
			{
				if (String.Equals(_info, value, StringComparison.Ordinal))
				{
					return;
				}

				_info = value;
				OnPropertyChanged();
			}
		}

		public string Activiteit
		{
			get { return _activiteit; }
			set
			{
				if (String.Equals(_activiteit, value, StringComparison.Ordinal))
				{
					return;
				}

				_activiteit = value;
				OnPropertyChanged();
			}
		}

		public DateTime Datum
		{
			get { return _datum; }
			set
			{
				// DateTime.Equals compares ticks only, so a value differing just in Kind counts as
				// unchanged.
				if (DateTime.Equals(_datum, value))
				{
					return;
				}

				_datum = value;
				OnPropertyChanged();
			}
		}

		[Display(Name = "_Tijd Van")]
		[DataType(DataType.Time)]
		public TimeSpan TimeFrom
		{
			get { return _timeFrom; }
			set
			{
				if (TimeSpan.Equals(_timeFrom, value))
				{
					return;
				}

				_timeFrom = value;
				OnPropertyChanged();
                // Example: with TimeTill 09:00, setting TimeFrom to 10:00 makes TimeTill 11:00,
                // and TimeTill's event fires after TimeFrom's. A start of 23:30 gives 1.00:30,
                // since TimeSpan does not wrap at midnight.
                if (_timeTill < _timeFrom)//Time_Till moet minimaal even groot zijn als Time_From
                {
                    TimeTill = _timeFrom.Add(TimeSpan.FromMinutes(60));
                }

			}
		}

        [Display(Name = "_Tijd Tot")]
        [DataType(DataType.Time)]
		public TimeSpan TimeTill {
			get { return _timeTill; }
			// Only TimeFrom adjusts the ordering; this setter accepts any value as given.
			set { 
				if (TimeSpan.Equals(_timeTill, value)){
					return; 
				}

				_timeTill = value; 
				OnPropertyChanged();
			}
		}

		[Display(Name = "_Hele dag")]
		public bool HeleDag {
			get { return _doTimeCheck; }
			set { 
				if (_doTimeCheck == value){
					return;
				}

				_doTimeCheck = value;
				OnPropertyChanged();
			}
		}

		public string Status
		{
			get { return _status; }
			set
			{
				if (String.Equals(_status, value, StringComparison.Ordinal))
				{
					return;
				}

				_status = value;
				OnPropertyChanged();
			}
		}

        [DataType(DataType.MultilineText)]
        [Display(Prompt = "Opmerking")]
		[DisplayOptions(ShowLabel = false, RowSpan = 3)]
		public string Opmerking
		{
			get { return _opmerking; }
			set
			{
				if (String.Equals(_opmerking, value, StringComparison.Ordinal))
				{
					return;
				}

				_opmerking = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		[UsedImplicitly]
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// With no subscribers the null check skips the call; CallerMemberName supplies the
			// setter's property name.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
