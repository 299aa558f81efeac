/*
 * Names the request field keys as fixed strings, so code that builds requests refers to each key
 * through one singleton instead of repeating the literal. DefaultCoroRequestHandler uses the
 * ControllerName and ActionName keys.
 */
namespace Networking.Managers
{
    public class ServerFieldsManager
    {
        #region Singleton

        private static readonly ServerFieldsManager instance = new ServerFieldsManager();

        private ServerFieldsManager() { }

        public static ServerFieldsManager Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion

        public string ControllerName
        {
            get
            {
                return "ctr";
            }
        }

        public string ActionName
        {
            get
            {
                return "act";
            }
        }

        public string UIdName
        {
            get
            {
                return "uID";
            }
        }

        public string WIdName
        {
            get
            {
                return "wID";
            }
        }

        /// <summary>
        /// The sID, id and mID keys match the summaries on RequestDataManager's GetSidId,
        /// GetReplaceId and GetMid.
        /// </summary>
        public string SIdName
        {
            get
            {
                return "sID";
            }
        }

        public string IdName
        {
            get
            {
                return "id";
            }
        }

        public string MIdName
        {
            get
            {
                return "mID";
            }
        }
    }
}
