using System;

namespace Belrera.DMSIntegration.Core {
    /// <summary>
    /// Generic class representing the DMSi protocol.
    /// Use it to register protocols without the need to add new classes to all the used projects.
    /// </summary>
    public class DMSiProtocol {
        Func<string> _getDescription;

        public string Protocol { get; }

        public string Description {
            // The delegate runs on every read, not once at construction.
            get => _getDescription();
        }

        public DMSiProtocol(string protocol, Func<string> getDescription) {
            Protocol = protocol;
            _getDescription = getDescription;
        }

        /// <summary>
        /// A null instance converts to a null string.
        /// </summary>
        public static implicit operator string(DMSiProtocol protocol) {
            return protocol?.Protocol;
        }

        public override string ToString() {
            return Protocol;
        }

        /// <summary>
        /// Equality and hash use only Protocol; instances that differ only in description are
        /// equal.
        /// </summary>
        public override bool Equals(object obj) {
            return Equals(Protocol, (obj as DMSiProtocol)?.Protocol);
        }

        public override int GetHashCode() {
            return Protocol?.GetHashCode() ?? 0;
        }

    }
}
