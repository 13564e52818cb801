using System.Collections.Generic;

namespace Belrera.DMSIntegration.Core {
    public class TemporaryStaticClass {
        private List<string> userList;
        private string currentUsername;
        private static TemporaryStaticClass instance;
        public static TemporaryStaticClass Instance {
            get {
                if (instance == null) {
                    instance = new TemporaryStaticClass();
                }
                return instance;
            }
        }

        private TemporaryStaticClass() {
            currentUsername = "Admin";
            // The list starts with the current user, so it is not empty until replaced.
            userList = new List<string>() { currentUsername };
        }

        public string CurrentUserName {
            get { return currentUsername; }
        }
        /// <summary>
        /// Callers get the shared list itself; replacing it leaves CurrentUserName unchanged.
        /// </summary>
        public List<string> UserList {
            get { return userList; }
            set { userList = value; }
        }
    }
}
