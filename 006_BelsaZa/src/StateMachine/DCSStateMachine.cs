/*
 * Specialises the generic state machine for timed deals: each node built from a table row carries
 * deal content, a wait before it opens, a duration it stays open, and a second exit that Deny
 * takes while FlagSet is true. Every way of entering a node (creation, Accept, ForceState, Deny)
 * restarts its wait clock from GetTimeFunction and clears its duration clock, which only
 * TriggerDurationStart starts. DumpNode and RestoreNode carry both clocks through the saved path.
 */
using System;
using System.Collections.Generic;
using Taldavex;
using SaveData;

namespace StateMachine {
    public class DCSStateMachine : StateMachine<DCSStateMachine.DCSNode> {
        public DCSStateMachine() {
            GetTimeFunction = () =>  { return TaldavexSingleton.CurrentTime; };
        }

        public class DCSFields : Fields {
            public const int Content        = 100;
            public const int IsFlag         = 101; // not used
            public const int JumpOnFlag     = 102;
            public const int Wait           = 103;
            public const int Duration       = 104;
        }

        // array indices of table, if the table changes these have to change
        public static Dictionary<int, int> DefaultSchema {
            get {
                // Maps each field key to its column in a row split on ';', e.g. Wait is read from
                // column 3 and JumpOnFlag from column 6; a new dictionary is built on every get.
                return new Dictionary<int, int>() {
                    { 1,						0 },
                    { DCSFields.Content,		1 },
                    { DCSFields.IsFlag,		2 },
                    { DCSFields.Wait,			3 },
                    { DCSFields.Duration,		4 },
                    { 2,						5 },
                    { DCSFields.JumpOnFlag,	6 },
                    { 3,						7 }
                };
            }
        }

        public class DCSNode : Node {
            readonly string mJumpOnFlag;

            internal DCSNode(IDictionary<int, string>descr) : base(descr) {
                // An invalid row leaves every DCS property at its default.
                if(!IsValid) return;
                Content = descr[DCSFields.Content];
                mJumpOnFlag = descr[DCSFields.JumpOnFlag];
                // An empty JumpOnFlag cell falls back to the deny target, so both exits then lead
                // to the same node.
                if(string.IsNullOrEmpty(mJumpOnFlag))
                    mJumpOnFlag = mJumpOnDeny;

                // Wait and Duration cells must be in 'hours:minutes' form, e.g. '1:30' gives 1 h
                // 30 min and '0:0' gives zero, which the deal system treats as an instant deal.
                var wait = descr[DCSFields.Wait].Split(':');
                Wait = new TimeSpan(int.Parse(wait[0]), int.Parse(wait[1]), 0);

                var duration = descr[DCSFields.Duration].Split(':');
                Duration = new TimeSpan(int.Parse(duration[0]), int.Parse(duration[1]), 0);
            }

            internal override void Apply(IDictionary<string, DCSNode> nodes) {
                base.Apply(nodes);
                // Ids can only become node references once every node exists, so this lookup runs
                // in Apply with the full id-to-node map rather than in the constructor.
                JumpOnFlag = nodes[mJumpOnFlag];
            }

            public string Content { get; private set; }
            public bool IsFlag { get; private set; }
            public TimeSpan Wait { get; private set; }
            public TimeSpan Duration { get; private set; }
            public DCSNode JumpOnFlag { get; private set; }
            public DateTime StartTime { get; internal set; }
            public DateTime DurationStartTime { get; internal set; }
            public bool DurationStarted { get; internal set; }

            public TimeSpan WaitRemaining(DateTime time)
            {
                // Goes negative once the wait is over; e.g. Wait 2 h, StartTime 10:00, time 11:30
                // gives 30 min.
                return Wait - (time - StartTime);
            }
            
            public TimeSpan DurationRemaining(DateTime time)
            {
                // Before TriggerDurationStart, DurationStartTime is the default DateTime, so the
                // result is hugely negative and the duration reads as over.
                return Duration - (time - DurationStartTime);
            }
            /// <summary>
            /// Sets StartTime so WaitRemaining now equals the given seconds: StartTime = now - Wait
            /// + w gives Wait - (Wait - w) = w, so 15 leaves 15 s; the state is then dumped and
            /// saved.
            /// </summary>
            public void CheatSetWait(int wait)
            {
                //to have the timer go down 20secs do -> -20 + [norma timespan]
                StartTime = (TaldavexSingleton.CurrentTime - Wait).AddSeconds(wait);
                DynamicConversionSystem.DumpState();
                TaldavexSingleton.Context.Save(false);
            }
            /// <summary>
            /// Backdates StartTime past the whole wait and sets DurationStartTime so
            /// DurationRemaining equals the given seconds, e.g. 180 leaves 3 min, then dumps and
            /// saves.
            /// </summary>
            public void CheatSetDuration(int duration)
            {
                //to have the timer go down 20secs do -> -20 + [norma timespan]
                StartTime = (TaldavexSingleton.CurrentTime - Wait - Duration).AddSeconds(duration);
                DurationStarted = true;
                DurationStartTime = (TaldavexSingleton.CurrentTime - Duration).AddSeconds(duration);
                DynamicConversionSystem.DumpState();
                TaldavexSingleton.Context.Save(false);
            }
        }

        public bool FlagSet { get; set; }
        public Func<DateTime> GetTimeFunction { get; set; }

        protected override DCSNode CreateNode(IDictionary<int, string> descr) {
            return new DCSNode(descr) { StartTime = GetTimeFunction.Invoke() , DurationStarted = false ,DurationStartTime = new DateTime() };
        }

        public override DCSNode Accept() {
            var next = base.Accept();
            next.StartTime = GetTimeFunction.Invoke();
            next.DurationStarted = false;
            next.DurationStartTime = new DateTime();
            return next;
        }

        public override DCSNode ForceState(string id) {
            var next = base.ForceState(id);
            next.StartTime = GetTimeFunction.Invoke();
            next.DurationStarted = false;
            next.DurationStartTime = new DateTime();
            return next;
        }

        /// <summary>
        /// Replaces base Deny: picks JumpOnFlag or JumpOnDeny from FlagSet, restarts the target's
        /// clocks, records it and makes it current.
        /// </summary>
        public override DCSNode Deny() {
            var next = FlagSet ? Current.JumpOnFlag : Current.JumpOnDeny;
            next.StartTime = GetTimeFunction.Invoke();
            next.DurationStarted = false;
            next.DurationStartTime = new DateTime();
            Record(next);
            Current = next;
            return next;
        }

        /// <summary>
        /// Adds start ticks under 't', duration start ticks under 'td' and the started flag under
        /// 'ds'.
        /// </summary>
        protected override IDictionary<string, object> DumpNode(DCSNode node) {
            var descr = base.DumpNode(node);
            descr["t"] = node.StartTime.Ticks;
            descr["td"] = node.DurationStartTime.Ticks;
            descr["ds"] = node.DurationStarted;
            return descr;
        }

        protected override DCSNode RestoreNode(IDictionary<string, object> descr) {
            var node = base.RestoreNode(descr);
            if(node == null) return null;
            long ticks;

            // Saved values may come back as strings or as boxed values; both forms are read, and a
            // non-string 't' must be a boxed long for the cast.
            if(descr["t"].GetType() == typeof(string)) {
                ticks = long.Parse((string)descr["t"]);
            } else {
                ticks = (long)descr["t"];
            }
            node.StartTime = new DateTime(ticks);

            // A missing 'ds' leaves DurationStarted as the node already had it.
            if(descr.ContainsKey("ds")) {
                if(descr["ds"].GetType() == typeof(string))
                {
                    node.DurationStarted = bool.Parse((string)descr["ds"]);
                }
                else {
                    node.DurationStarted = (bool)descr["ds"];
                }
            }

            // 'td' is read only for a started duration; otherwise DurationStartTime is left
            // unchanged.
            if(node.DurationStarted && descr.ContainsKey("td")) {
                if(descr["td"].GetType() == typeof(string)) {
                    ticks = long.Parse((string)descr["td"]);
                }
                else {
                    ticks = (long)descr["td"];
                }
                node.DurationStartTime = new DateTime(ticks);
            }

            return node;
        }

        public void TriggerDurationStart() {
            Current.DurationStarted = true;
            Current.DurationStartTime = GetTimeFunction.Invoke();
        }
    }
}
