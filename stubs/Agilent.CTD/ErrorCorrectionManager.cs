// Stand-in for the calibration engine: a plain error-correction manager that keeps what it is
// given (VNA system, error reporter, delta average factor, strategy priorities, test set,
// connections and their states, switch corrections) and answers from it. It computes no
// calibration.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Agilent.CTD.Utility;

namespace Agilent.CTD.Calibration
{
    public class ErrorCorrectionManager
    {
        object vnaSystem;
        ReportError reporter = new ReportError();
        int deltaAverageFactor;
        List<string> calStrategyPriority = new List<string>();
        List<string> eCalStrategyPriority = new List<string>();
        Set<string> dualReflectometerOnly = new Set<string>(new string[0]);
        ITestsetInterface testset;
        readonly List<Connection> connections = new List<Connection>();
        readonly HashSet<Tuple<int, int, int>> switchCorrections = new HashSet<Tuple<int, int, int>>();

        public void SetVnaSystem(object system) => vnaSystem = system;

        public void SetErrorReporter(ReportError value) => reporter = value;

        public ReportError GetErrorReporter() => reporter;

        public int GetDeltaAverageFactor() => deltaAverageFactor;

        public void SetDeltaAverageFactor(int factor) => deltaAverageFactor = factor;

        public void SetTwoPortCalStrategyPriority(List<string> priority) => calStrategyPriority = priority;

        public void SetTwoPortECalStrategyPriority(List<string> priority) => eCalStrategyPriority = priority;

        public void SetTwoPortCalsDualReflectometerOnly(Set<string> calTypes) => dualReflectometerOnly = calTypes;

        public void InitializeTestsetInterface(ITestsetInterface value) => testset = value;

        // A kept connection with the states set on it.
        class Connection
        {
            public object Value;
            public bool PreMeasureState;
            public bool Oriented;
            public bool TriggersComplete;
        }

        // Connections are kept in order; index is where this one goes, and replace overwrites
        // the connection there instead of inserting.
        public bool AppendConnection(object connection, int index, bool replace)
        {
            if (replace)
            {
                connections[index] = new Connection { Value = connection };
            }
            else
            {
                connections.Insert(index, new Connection { Value = connection });
            }
            return true;
        }

        public void AppendConnectionList(object list, bool replace)
        {
            if (replace)
            {
                connections.Clear();
            }
            connections.AddRange(((IEnumerable)list).Cast<object>().Select(c => new Connection { Value = c }));
        }

        // Each setter answers whether the state changed; an index outside the kept connections
        // throws.
        public bool SetConnectionPreMeasureState(int connection, bool state)
        {
            Connection kept = connections[connection];
            bool changed = kept.PreMeasureState != state;
            kept.PreMeasureState = state;
            return changed;
        }

        public bool SetStandardOrientationFromConnection(int connection)
        {
            Connection kept = connections[connection];
            bool changed = !kept.Oriented;
            kept.Oriented = true;
            return changed;
        }

        public bool SetMeasurementTriggersComplete(int connection)
        {
            Connection kept = connections[connection];
            bool changed = !kept.TriggersComplete;
            kept.TriggersComplete = true;
            return changed;
        }

        public void RemoveCalStandardSelections(int connection)
        {
            Connection kept = connections[connection];
            kept.Oriented = false;
            kept.TriggersComplete = false;
        }

        // A switch correction is measured through the test set, so none is kept without one.
        public void ComputeSwitchMatchCorrection(int channel, int sourcePort, int receivePort, int first, int last)
        {
            if (testset == null)
            {
                ErrorCondition error = new ErrorCondition("No test set interface for the switch match correction", ErrorEnumeration.Error, "ErrorCorrectionManager.ComputeSwitchMatchCorrection");
                reporter.GetErrorList().Add(error);
                throw error;
            }
            switchCorrections.Add(Tuple.Create(channel, sourcePort, receivePort));
        }

        public bool IsSwitchCorrectionAvailable(int channel, int sourcePort, int receivePort)
        {
            return testset != null && switchCorrections.Contains(Tuple.Create(channel, sourcePort, receivePort));
        }

        // The cal methods asked for that the strategy priority holds, in its order (all of them,
        // in the order asked, while no priority is set); none when fewer distinct ports are given
        // than the methods need.
        public bool GetValidatedListOfCalMethods(int[] ports, string[] calMethods, int portCount, ref string[] methods)
        {
            methods = Validate(ports, calMethods, portCount, calStrategyPriority).ToArray();
            return methods.Length > 0;
        }

        // With an ECal the ECal strategy priority applies; without a dual reflectometer the cal
        // types that need one are left out.
        public bool GetValidatedListOfCalMethods(int[] ports, string[] calMethods, object eCal, int portCount, bool dualReflectometer, ref string[] methods)
        {
            IEnumerable<string> valid = Validate(ports, calMethods, portCount, eCal != null ? eCalStrategyPriority : calStrategyPriority);
            methods = valid.Where(m => dualReflectometer || !dualReflectometerOnly.Contains(m)).ToArray();
            return methods.Length > 0;
        }

        IEnumerable<string> Validate(int[] ports, string[] calMethods, int portCount, List<string> priority)
        {
            if (ports.Distinct().Count() < portCount)
            {
                return new string[0];
            }
            return priority.Count == 0 ? calMethods.Distinct() : priority.Where(calMethods.Contains);
        }

        public bool RemoveCalStrategies(int index)
        {
            if (index < 0 || index >= calStrategyPriority.Count)
            {
                return false;
            }
            calStrategyPriority.RemoveAt(index);
            return true;
        }

        public void RemoveAllCalStrategies()
        {
            calStrategyPriority.Clear();
            eCalStrategyPriority.Clear();
        }

        // The first count standards, split in two halves, make the two base devices of an
        // adapter removal; with fewer than two both stay as they are.
        public void GetAdapterRemovalBaseConnections(string[] names, int[] ports, int count, ref CalStandard.CompositeDevice first, ref CalStandard.CompositeDevice second)
        {
            if (count < 2)
            {
                return;
            }
            int half = count / 2;
            first = new CalStandard.CompositeDevice(names.Take(half).ToArray(), ports.Take(half).ToArray());
            second = new CalStandard.CompositeDevice(names.Skip(half).Take(count - half).ToArray(), ports.Skip(half).Take(count - half).ToArray());
        }
    }
}
