/*
 * Describes one card terminal entry and turns it into a working terminal object through
 * reflection. The constructor fills in defaults (enabled, secure PIN on, unknown type, empty
 * strings) and clears the shared SettingsStore.LastStatus. Create loads the named assembly, or the
 * executing assembly when none is named. It then instantiates ClassName as an ICardTerminal and
 * calls Init with this config. Every failure writes a message to SettingsStore.LastStatus and
 * returns null rather than throwing, while success clears that status. Equality and hashing depend
 * only on AssignedName.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GalmeLor.SmartCard {
    public class CardTerminalConfig {
        /// <summary>
        /// Fully qualified type names suitable for ClassName, because Create passes ClassName
        /// straight to Assembly.CreateInstance.
        /// </summary>
        public const string CTAPICARDTERMINALCLASSNAME = "GalmeLor.SmartCard.CardCtApiTerminal";

        public const string PCSCCARDTERMINALCLASSNAME = "GalmeLor.SmartCard.CardPcScTerminal";

        public const string MCARDCARDTERMINALCLASSNAME = "GalmeLor.SmartCard.MCard.MCardCardTerminal";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string assignedName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string assemblyName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string className;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CardTerminalType type;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool enabled;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool useSecurePin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string config;

        public string AssignedName {
            get => assignedName;
            private set => assignedName = value;
        }

        public string AssemblyName {
            get => assemblyName;
            set => assemblyName = value;
        }

        public string ClassName {
            get => className;
            set => className = value;
        }

        public CardTerminalType Type {
            get => type;
            set => type = value;
        }

        public bool Enabled {
            get => enabled;
            set => enabled = value;
        }

        public bool UseSecurePin {
            get => useSecurePin;
            set => useSecurePin = value;
        }

        public string Config {
            get => config;
            set => config = value;
        }

        /// <summary>
        /// A null or empty name is stored as an empty string, and the setter is private, so
        /// AssignedName is never null; GetHashCode relies on this.
        /// </summary>
        public CardTerminalConfig(string assignedName) {
            Type = CardTerminalType.UNKNOWN;
            Config = string.Empty;
            UseSecurePin = true;
            Enabled = true;
            AssemblyName = string.Empty;
            ClassName = string.Empty;
            // LastStatus is shared state, so constructing any config wipes whatever message an
            // earlier Create left there.
            SettingsStore.LastStatus = string.Empty;

            if(string.IsNullOrEmpty(assignedName)) {
                AssignedName = string.Empty;
            } else {
                AssignedName = assignedName;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public ICardTerminal Create() {
            // A disabled config returns null without touching LastStatus, so callers cannot tell
            // it apart from a failure by the status text.
            if(Enabled == true) {
                ICardTerminal cardTerminal;

                try {
                    Assembly assembly;

                    // An empty AssemblyName means the terminal class is looked up in the assembly
                    // running this code.
                    if(string.IsNullOrEmpty(AssemblyName)) {
                        assembly = Assembly.GetExecutingAssembly();
                    } else {
                        assembly = Assembly.Load(AssemblyName);
                    }

                    // CreateInstance returns null when no type of that name exists, which is
                    // handled just below. A type that does not implement ICardTerminal makes the
                    // cast throw InvalidCastException, which the SystemException handler catches.
                    cardTerminal = (ICardTerminal)assembly.CreateInstance(ClassName);

                    if(cardTerminal == null) {
                        // The message combines fixed text with ClassName, AssignedName and the
                        // full name of the assembly that was searched.
                        SettingsStore.LastStatus = string.Concat(new string[] {
                            SecretStore.Decrypt(EncryptedStrings.DecryptString(string.Empty, 1225573517), 1667118700),
                            ClassName,
                            StringDecoder.Decode(EncryptedStrings.DecryptString("äÍ¥ûÞéÚ3%41t", 1225573127)),
                            AssignedName,
                            StringDecoder.Decode(EncryptedStrings.DecryptString(string.Empty, 1667120044)),
                            assembly.FullName,
                            SecretStore.Decrypt(EncryptedStrings.DecryptString("V", 1667120534), 1667120872)
                        });
                        return null;
                    }
                }
                catch(FileNotFoundException) {
                    // This handler is placed before the SystemException one because
                    // FileNotFoundException derives from it; here the assembly named by
                    // AssemblyName could not be loaded.
                    SettingsStore.LastStatus = string.Concat(new string[] {
                        StringDecoder.Decode(EncryptedStrings.DecryptString("üldxÁÐ\n§[Kg\u000F", 1667118336)),
                        AssemblyName,
                        StringDecoder.Decode(EncryptedStrings.DecryptString("äÍ¥ûÞéÚ3%41t", 1225573127)),
                        AssignedName,
                        StringDecoder.Decode(EncryptedStrings.DecryptString("@\u007F·{Ë+&kÍë\u0086§", 1225572887))
                    });
                    return null;
                }
                catch(SystemException) {
                    SettingsStore.LastStatus = string.Concat(new string[] {
                        SecretStore.Decrypt(EncryptedStrings.DecryptString(string.Empty, 1225573517), 1667118700),
                        ClassName,
                        StringDecoder.Decode(EncryptedStrings.DecryptString("äÍ¥ûÞéÚ3%41t", 1225573127)),
                        AssignedName,
                        StringDecoder.Decode(EncryptedStrings.DecryptString(string.Empty, 1225575165))
                    });
                    return null;
                }

                try {
                    // Init receives this config, so the terminal takes its settings from it; any
                    // exception is reported through ex.Message in LastStatus.
                    cardTerminal.Init(this);
                }
                catch(Exception ex) {
                    SettingsStore.LastStatus = string.Concat(new string[] {
                        StringDecoder.Decode(EncryptedStrings.DecryptString("jÈsð_2\u0090´\u0094\\ËK", 1225575319)),
                        AssignedName,
                        StringDecoder.Decode(EncryptedStrings.DecryptString("Ê\"\u001BPûÉ\u009Bð>\u0001¿¨", 1667120954)),
                        ex.Message,
                        SecretStore.Decrypt(EncryptedStrings.DecryptString("V", 1667120534), 1667120872)
                    });
                    return null;
                }

                // The status is cleared on success so that a non-empty LastStatus only ever
                // describes the most recent failure.
                SettingsStore.LastStatus = string.Empty;
                return cardTerminal;
            }

            return null;
        }

        public override bool Equals(object rhs) {
            // Uses a culture-sensitive, case-sensitive comparison of AssignedName alone, so two
            // configs with the same name but different classes or settings count as equal.
            CardTerminalConfig cardTerminalConfig = (CardTerminalConfig)rhs;
            return string.Compare(AssignedName, cardTerminalConfig.AssignedName) == 0;
        }

        /// <summary>
        /// Hashes the same single field that Equals compares, so equal configs share a hash code.
        /// </summary>
        public override int GetHashCode() {
            return AssignedName.GetHashCode();
        }
    }
}
