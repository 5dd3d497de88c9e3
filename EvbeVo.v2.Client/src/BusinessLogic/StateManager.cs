/*
 * Holds shared in-memory UI state for the client: the current and previous relation, the current
 * service order and sub-order, a menu flag with a change event, the screen size, the start time
 * and a weak side table. Inspection state, meaning the current and previous object and result, is
 * kept per service order in a Session. A Session is created when CurrentServiceOrder is set to an
 * id that has none, and it is dropped by RemoveSession. The inspection properties always act on
 * the session of the current service order, so switching back to an earlier order restores its
 * values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using PropertyChanged;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.BusinessLogic
{
    /// <summary>
    /// The PropertyChanged weaver adds change notification to the public properties.
    /// </summary>
    [AddINotifyPropertyChangedInterfaceAttribute]
    public class StateManager : IStateManager
    {
        public StateManager()
        {
            var dispInfo = DeviceDisplay.MainDisplayInfo;
            // Xamarin.Essentials reports the height in pixels, so 1280 counts as small and 1920
            // does not.
            IsSmallScreen = dispInfo.Height <= 1280;
        }

        private Guid? _currentRelatie;
        private DateTimeOffset _applicationStartDateTime = DateTimeOffset.Now;
        /// <summary>
        /// An entry lives only while its key object is referenced elsewhere, and keys match by
        /// reference, not by string value.
        /// </summary>
        private ConditionalWeakTable<string, object> _volatileStateData = new ConditionalWeakTable<string, object>();
        private bool _isMenuEnabled = true;
        private bool _isSmallScreen;
        private Guid? _currentServiceOrder;
        private Guid? _currentSubServiceOrder;
        private Guid? _previousRelatie;

        private readonly Dictionary<Guid, Session> _sessions = new Dictionary<Guid, Session>();

        /// <summary>
        /// The current setters copy the old value into the matching Previous property only on a
        /// real change, so setting the same id again keeps the earlier previous value.
        /// </summary>
        class Session
        {
            public Guid? CurrentKeuringsObject
            {
                get => _currentKeuringsObject;
                set
                {
                    if (_currentKeuringsObject != value)
                    {
                        PreviousKeuringsObject = _currentKeuringsObject;
                        _currentKeuringsObject = value;
                    }
                }
            }

            public Guid? CurrentKeuringsResultaat
            {
                get => _currentKeuringsResultaat;
                set
                {
                    if (_currentKeuringsResultaat != value)
                    {
                        PreviousKeuringsResultaat = _currentKeuringsResultaat;
                        _currentKeuringsResultaat = value;
                    }
                }
            }

            public Guid? PreviousKeuringsObject { get; set; }

            public Guid? PreviousKeuringsResultaat { get; set; }

            private Guid? _currentKeuringsResultaat;
            private Guid? _currentKeuringsObject;
        }

        /// <summary>
        /// When there is no current order, the lookup uses Guid.Empty. The result is null when no
        /// entry exists for the key, and then the inspection getters return null and their setters
        /// do nothing.
        /// </summary>
        private Session CurrentSession => _sessions.ContainsKey(_currentServiceOrder ?? Guid.Empty) ? _sessions[_currentServiceOrder ?? Guid.Empty] : null;

        public DateTimeOffset ApplicationStartDateTime
        {
            get => _applicationStartDateTime;
            set => _applicationStartDateTime = value;
        }

        public ConditionalWeakTable<string, object> VolatileStateData {
            get => _volatileStateData;
            set => _volatileStateData = value;
        }

        public event EventHandler MenuEnabledChanged;

        public bool IsMenuEnabled
        {
            get => _isMenuEnabled;
            set
            {
                if (_isMenuEnabled == value)
                {
                    return;
                }
                _isMenuEnabled = value;
                OnIsMenuEnabledChanged();
            }
        }
        public bool IsSmallScreen
        {
            get => _isSmallScreen;
            set
            {
                if (_isSmallScreen == value)
                {
                    return;
                }
                _isSmallScreen = value;
            }
        }
        public void RemoveSession(Guid Key)
        {
            // A session keyed by Guid.Empty, which is created by setting CurrentServiceOrder to
            // it, cannot be removed here.
            if (Key != Guid.Empty)
            {
                _sessions.Remove(Key);
            }
        }

        public void OnIsMenuEnabledChanged()
        {
            // Subscribers receive the new bool as the sender and null event args.
            MenuEnabledChanged?.Invoke(IsMenuEnabled, null);
        }

        public string DayCode
        {
            get
            {
                var day = DateTime.Now.Day;
                var month = DateTime.Now.Month;
                // For example, on 25 March: 20 + 5×22 = 130, then + 0×15 + 3×22 = 196, then + 300
                // gives "496".
                var dayCode = day / 10 * 10;
                dayCode += day % 10 * 22;
                dayCode += month / 10 * 15;
                dayCode += month % 10 * 22;
                dayCode += 300;
                return dayCode.ToString();
            }
        }

        public Guid? CurrentServiceOrder
        {
            get => _currentServiceOrder;
            set
            {
                // Setting the same id again still creates a session if none exists, for example
                // after RemoveSession on the current order. Setting null keeps all sessions but
                // leaves CurrentSession null.
                if (_currentServiceOrder == value)
                {
                    if (CurrentSession == null && _currentServiceOrder.HasValue)
                    {
                        _sessions.Add(_currentServiceOrder.Value, new Session());
                    }
                    return;
                }
                if (_currentServiceOrder != value) { 
                    _currentServiceOrder = value;
                    if (CurrentSession == null && _currentServiceOrder.HasValue)
                    {
                        _sessions.Add(_currentServiceOrder.Value, new Session());
                    }
                }
            }
        }

        public Guid? CurrentSubServiceOrder
        {
            get => _currentSubServiceOrder;
            set
            {
                if (_currentSubServiceOrder == value)
                {
                    return;
                }
                _currentSubServiceOrder = value;
            }
        }

        public Guid? CurrentRelatie
        {
            get => _currentRelatie;
            set
            {
                if (_currentRelatie == value)
                {
                    return;
                }
                // The replaced value becomes PreviousRelatie; on the first set that value is null.
                if (_currentRelatie != value)
                {
                    PreviousRelatie = _currentRelatie;
                    _currentRelatie = value;
                }
            }
        }

        public Guid? PreviousRelatie
        {
            get => _previousRelatie;
            set
            {
                if (_previousRelatie == value)
                {
                    return;
                }
                _previousRelatie = value;
            }
        }

        public Guid? CurrentKeuringsObject
        {
            get => CurrentSession?.CurrentKeuringsObject;
            set
            {
                // Without a session the value is silently dropped; otherwise the session setter
                // also records the replaced value as PreviousKeuringsObject.
                if (CurrentKeuringsObject == value)
                {
                    return;
                }
                if (CurrentSession != null) {
                    if (CurrentSession.CurrentKeuringsObject != value)
                        CurrentSession.CurrentKeuringsObject = value;
                }
            }
        }

        public Guid? CurrentKeuringsResultaat
        {
            get => CurrentSession?.CurrentKeuringsResultaat;
            set
            {
                if (CurrentKeuringsResultaat == value)
                {
                    return;
                }
                // As with the object, the replaced result becomes PreviousKeuringsResultaat.
                if (CurrentSession != null) { 
                    if (CurrentSession.CurrentKeuringsResultaat != value)
                        CurrentSession.CurrentKeuringsResultaat = value;
                }
            }
        }

        public Guid? PreviousKeuringsObject 
        { 
            get => CurrentSession?.PreviousKeuringsObject;
            set
            {
                if (PreviousKeuringsObject == value)
                {
                    return;
                }
                // Writes the previous value directly; the next change to CurrentKeuringsObject
                // overwrites it.
                if (CurrentSession != null)
                {
                    if (CurrentSession.PreviousKeuringsObject != value)
                        CurrentSession.PreviousKeuringsObject = value;
                }
            }
        }
    }
}
