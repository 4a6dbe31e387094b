/*
 * Fluent dispatch on the runtime type of a value. Case stores one action per exact type in a
 * dictionary. CaseIs appends actions that apply to a type and to anything assignable to it, and
 * these are tried in order. Evaluate handles null first, then an exact match, then the CaseIs list
 * only when no exact case matched, and finally the default. TypeSwitchReturn wraps a TypeSwitch
 * and captures the chosen function's result in a field, which Evaluate resets and then returns.
 */
using QUADATO.Harness.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Common.Utils
{
#region Statements
    public class TypeSwitch
    {
        private const int CollectionSize = 50;

        private readonly Dictionary<Type, Action<object>> _cases;
        public TypeSwitch()
        {
            _cases = new Dictionary<Type, Action<object>>(CollectionSize);
            _casesIs = new List<Tuple<Type, Action<object>, bool>>(CollectionSize);
        }
        public TypeSwitch Case<T>(Action<T> action)
        {
            // Dictionary.Add throws ArgumentException if the same T is registered twice.
            _cases.Add(typeof(T), (x) => action((T)x));
            return this;
        }

        private readonly List<Tuple<Type, Action<object>, bool>> _casesIs;
        /// <summary>
        /// When breakEval is true, the CaseIs loop stops after this action. Otherwise later
        /// matching CaseIs actions also run.
        /// </summary>
        public TypeSwitch CaseIs<T>(Action<T> action, bool breakEval = false)
        {
            _casesIs.Add(Tuple.Create(typeof(T), new Action<object>((x) => action((T)x)), breakEval));
            return this;
        }
        private Action<object> _defaultAction;
        private Action _nullAction;
        public TypeSwitch Null(Action action)
        {
            _nullAction = action;
            return this;
        }

        public TypeSwitch Default(Action<object> action)
        {
            _defaultAction = action;
            return this;
        }
        public void Evaluate(object value)
        {
            // For null, the null action takes precedence. Without one, the default receives null,
            // and with neither nothing runs.
            if (Equals(value, null))
            {
                if (_nullAction != null)
                    _nullAction();
                else
                    _defaultAction?.Invoke(null);
                return;
            }
            bool evaluationDone = false;
            Type type = value.GetType();
            // Matches the exact runtime type only, so a derived type misses here. An exact hit
            // skips the CaseIs list entirely.
            if (_cases.TryGetValue(type, out var function))
            {
                function(value);
                evaluationDone = true;
            }
            else if (_casesIs.Count > 0)
            {
                // Runs every matching CaseIs in registration order until one has breakEval set.
                // For example, with CaseIs<object> then CaseIs<string>(breakEval: true), a string
                // runs both. In the reverse order, only the string case runs.
                foreach (var caseIs in _casesIs.Where(tuple => tuple.Item1.IsAssignableFrom(type)))
                {
                    caseIs.Item2(value);
                    evaluationDone = true;
                    if (caseIs.Item3)
                        break;
                }
            }
            // The default runs only when no case ran at all.
            if (!evaluationDone)
                _defaultAction?.Invoke(value);
        }
    }

    public class TypeSwitchReturn<Tout>
    {
        /// <summary>
        /// Set by whichever wrapped function runs. When several CaseIs functions run, the last one
        /// decides the result.
        /// </summary>
        private Tout _returnValue;

        private readonly TypeSwitch _switch;
        public TypeSwitchReturn()
        {
            _switch = new TypeSwitch();
        }
        public TypeSwitchReturn<Tout> Case<T>(Func<T, Tout> function)
        {

            _switch.Case<T>((T o) => _returnValue = function(o));
            return this;
        }

        public TypeSwitchReturn<Tout> CaseIs<T>(Func<T, Tout> function, bool breakEval = false)
        {
            _switch.CaseIs<T>((T o) => _returnValue = function(o), breakEval);
            return this;
        }

        public TypeSwitchReturn<Tout> Null(Func<Tout> function)
        {
            _switch.Null(() => _returnValue = function());
            return this;
        }

        public TypeSwitchReturn<Tout> Default(Func<object, Tout> function)
        {
            _switch.Default((o) => _returnValue = function(o));
            return this;
        }
        /// <summary>
        /// Returns Tout2 default(Tout2) if nothing has been set in the TypeSwitch
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Tout Evaluate(object value)
        {
            // Reset first so that a value matching nothing, with no default, returns default(Tout)
            // instead of the previous call's result.
            _returnValue = default(Tout);
            _switch.Evaluate(value); 
            return _returnValue;
        }

    }
    #endregion
}
