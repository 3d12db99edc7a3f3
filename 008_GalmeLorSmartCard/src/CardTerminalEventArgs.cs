/*
 * Carries the terminal slot an event refers to; the constructor is internal, so only this assembly
 * can raise such events.
 */
using System;

namespace GalmeLor.SmartCard {
    public class CardTerminalEventArgs : EventArgs {
        private readonly CardTerminalSlot slot;

        public CardTerminalSlot Slot {
            get {
                return slot;
            }
        }

        internal CardTerminalEventArgs(CardTerminalSlot Slot) {
            slot = Slot;
        }
    }
}
