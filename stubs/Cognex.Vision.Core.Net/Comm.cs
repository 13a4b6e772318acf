// Stand-in for an outside vision library that no registry serves: the communication card, simulated.
// Its input lines count up by one on each read; nothing writes the outputs, so they stay off.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cognex.Vision.Comm
{
    public enum DioBankConstants
    {
        Inputs,
        Outputs
    }

    public enum CommExceptionCodes
    {
        ErrorHardwareInUse,
        ErrorApplicationFirmwareInvalid
    }

    public class CommException : Exception
    {
        public CommException(CommExceptionCodes code, string message) : base(message)
        {
            Code = code;
        }

        public CommExceptionCodes Code { get; }
    }

    /// <summary>
    /// The communication cards in this computer: here one simulated card.
    /// </summary>
    public class CommCardReadOnlyCollection : IReadOnlyList<CommCard>
    {
        private static readonly CommCard Card = new CommCard();

        public int Count => 1;

        public CommCard this[int index] => index == 0 ? Card : throw new ArgumentOutOfRangeException(nameof(index));

        public IEnumerator<CommCard> GetEnumerator() => ((IEnumerable<CommCard>)new[] { Card }).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommCard
    {
        public string Name => "Simulated Communication Card";
        public string SerialNumber => "SIM-CC-0001";
        public string FirmwareVersionString => "1.0.0";
        public DiscreteIOAccess DiscreteIOAccess { get; } = new DiscreteIOAccess();
    }

    public class DiscreteIOAccess
    {
        private Dio _active;

        public Dio GetActiveDiscreteIO() => _active;

        public Dio CreateDiscreteIO() => _active = new Dio();
    }

    /// <summary>
    /// Eight input lines and eight output lines. The input bank counts up by one on each read, the
    /// way the simulated camera gives a new image with each acquisition; the outputs stay off.
    /// </summary>
    public class Dio
    {
        private const int LinesPerBank = 8;
        private readonly Dictionary<DioBankConstants, int> _lineStates = new Dictionary<DioBankConstants, int>
        {
            { DioBankConstants.Inputs, 0 },
            { DioBankConstants.Outputs, 0 }
        };

        public bool IsBankSupported(DioBankConstants bank) => _lineStates.ContainsKey(bank);

        public bool IsInputBank(DioBankConstants bank) => bank == DioBankConstants.Inputs;

        public bool IsOutputBank(DioBankConstants bank) => bank == DioBankConstants.Outputs;

        public int GetNumLines(DioBankConstants bank) => LinesPerBank;

        /// <summary>
        /// The states of the bank's lines, line i in bit i.
        /// </summary>
        public int ReadLines(DioBankConstants bank)
        {
            if (IsInputBank(bank))
            {
                _lineStates[bank] = (_lineStates[bank] + 1) % (1 << LinesPerBank);
            }

            return _lineStates[bank];
        }
    }
}
