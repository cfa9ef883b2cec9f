// Stand-in for Rewired InputMapper: listens for the next Host.Keys key or Host.Pad button and rebinds the context's element map.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public struct ElementAssignmentConflictInfo
    {
        internal ElementAssignmentConflictInfo(ActionElementMap map) { elementMap = map; }
        public ActionElementMap elementMap { get; }
    }

    public class InputMapper
    {
        public enum ConflictResponse { Cancel, Replace, Add, Ignore }

        public class Options
        {
            public float timeout = 5f;
            /// <summary>
            /// None of these flags is read in this stub, where Poll uses only timeout, unlike
            /// Rewired, which honours them while listening.
            /// </summary>
            public bool ignoreMouseXAxis, ignoreMouseYAxis, allowKeyboardKeysWithModifiers = true;
        }

        public class Context
        {
            public int actionId;
            public ControllerMap controllerMap;
            public AxisRange actionRange;
            public ActionElementMap actionElementMapToReplace;
        }

        public class InputMappedEventData { public ActionElementMap actionElementMap { get; internal set; } }
        public class StoppedEventData { public InputMapper inputMapper { get; internal set; } }

        public class ConflictFoundEventData
        {
            /// <summary>
            /// Never set in this stub, so handlers always read false here.
            /// </summary>
            public bool isProtected { get; internal set; }
            public IEnumerable<ElementAssignmentConflictInfo> conflicts { get; internal set; }
            public Action<ConflictResponse> responseCallback { get; internal set; }
        }

        public Options options { get; set; } = new Options();
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;

        Context context;
        float elapsed;
        bool awaitingResponse;

        public bool Start(Context context)
        {
            Stop();
            if (context == null || context.controllerMap == null || context.actionId < 0 || context.actionId >= ReInput.Actions.Count) return false;
            this.context = context;
            elapsed = 0f;
            awaitingResponse = false;
            Host.Engine.OnUpdate += Poll;
            return true;
        }

        public void Stop()
        {
            if (context == null) return;
            Host.Engine.OnUpdate -= Poll;
            context = null;
            StoppedEvent?.Invoke(new StoppedEventData { inputMapper = this });
        }

        public void RemoveAllEventListeners()
        {
            InputMappedEvent = null;
            StoppedEvent = null;
            ConflictFoundEvent = null;
        }

        void Poll()
        {
            if (context == null || awaitingResponse) return;
            elapsed += Time.unscaledDeltaTime;
            if (options.timeout > 0f && elapsed > options.timeout) { Stop(); return; }
            var map = context.controllerMap;
            var found = Detect(map);
            if (found == null) return;
            found.axisContribution = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            var conflicts = map.list.Where(e => e != context.actionElementMapToReplace && e.elementType == found.elementType
                && e.elementIdentifierId == found.elementIdentifierId && e.axisRange == found.axisRange).ToList();
            if (conflicts.Count == 0 || ConflictFoundEvent == null) { Apply(found, conflicts); return; }
            awaitingResponse = true;
            bool answered = false;
            ConflictFoundEvent(new ConflictFoundEventData
            {
                conflicts = conflicts.Select(c => new ElementAssignmentConflictInfo(c)).ToList(),
                responseCallback = response =>
                {
                    if (answered || context == null) return;
                    answered = true;
                    awaitingResponse = false;
                    if (response == ConflictResponse.Cancel) Stop();
                    else if (response == ConflictResponse.Replace) Apply(found, conflicts);
                    else if (response == ConflictResponse.Add) Apply(found, new List<ActionElementMap>());
                }
            });
        }

        // The element just pressed: a key fed by Host.Keys for a keyboard map; for a joystick map, the element that
        // the action just pressed on Host.Pad is bound to on this joystick (its current maps, else its defaults).
        ActionElementMap Detect(ControllerMap map)
        {
            // Input comes only from keys fed to Host.Keys and buttons on Host.Pad, not from the
            // devices Rewired polls.
            var action = ReInput.Actions[context.actionId];
            if (map.controllerType == ControllerType.Keyboard)
            {
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                    if (k != KeyCode.None && Input.GetKeyDown(k)) return map.Element(action, k.ToString());
                return null;
            }
            foreach (var pressed in Host.Pad.Pressed())
            {
                var source = ReInput.Action(pressed);
                if (source == null) continue;
                var player = ReInput.players.all.FirstOrDefault(p => p.maps.Contains(map));
                var maps = (player?.maps.Where(m => m.controller == map.controller) ?? Enumerable.Empty<ControllerMap>())
                    .Concat(Enumerable.Range(0, ReInput.Categories.Length).Select(c => ControllerMap.Default(map.controller, c)));
                var bound = maps.SelectMany(m => m.list).FirstOrDefault(e => e.actionId == source.id
                    && (e.elementType == ControllerElementType.Axis || (e.axisContribution == Pole.Negative) == (Host.Pad.Value(pressed) < 0f)));
                if (bound != null) return map.Element(action, bound.elementIdentifierName);
            }
            return null;
        }

        void Apply(ActionElementMap found, List<ActionElementMap> conflicts)
        {
            var map = context.controllerMap;
            foreach (var c in conflicts) map.list.Remove(c);
            int at = map.list.IndexOf(context.actionElementMapToReplace);
            if (at >= 0) { found.id = map.list[at].id; map.list[at] = found; }
            else map.list.Add(found);
            InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = found });
            Stop();
        }
    }
}
