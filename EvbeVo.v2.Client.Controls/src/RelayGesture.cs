/*
 * Adapts delegates to the IGesture interface: ExecuteGesture forwards the gesture result and
 * parameter to an action, and CanExecuteGesture asks an optional predicate. The generic form
 * converts the parameter with an "as" cast, so a parameter of another type reaches the delegates
 * as null; the non-generic form passes the parameter through unchanged.
 */
using System;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    public class RelayGesture<T> : IGesture where T : class
    {
        private readonly Action<GestureResult, T> _execute;
        private readonly Func<GestureResult, T, bool> _canexecute;

        public RelayGesture(Action<GestureResult, T> execute, Func<GestureResult, T, bool> predicate = null)
        {
            _execute = execute;
            _canexecute = predicate;
        }

        public void ExecuteGesture(GestureResult result, object param)
        {
            // A null execute delegate makes execution a no-op instead of throwing.
            if (_execute != null)
            {
                _execute(result, param as T);
            }
        }

        public bool CanExecuteGesture(GestureResult result, object param)
        {
            // With no predicate every gesture may run; with one, e.g. T as string and param an
            // int, the predicate receives null for the parameter.
            return _canexecute == null || _canexecute(result, param as T);
        }
    }

    public class RelayGesture : IGesture
    {
        private readonly Action<GestureResult, object> _execute;
        private readonly Func<GestureResult, object, bool> _canexecute;

        public RelayGesture(Action<GestureResult, object> execute, Func<GestureResult, object, bool> predicate = null)
        {
            _execute = execute;
            _canexecute = predicate;
        }

        public void ExecuteGesture(GestureResult result, object annoyingbaseobjectthing)
        {
            if (_execute != null)
            {
                _execute(result, annoyingbaseobjectthing);
            }
        }

        public bool CanExecuteGesture(GestureResult result, object annoyingbaseobjectthing)
        {
            // Same rule as the generic form: a missing predicate means true.
            return _canexecute == null || _canexecute(result, annoyingbaseobjectthing);
        }
    }
}
