/*
 * Holds the SDK's shared constants: a debug log prefix, a regex for pulling a brace-delimited body
 * out of text, the HTTP content type for API posts, server error codes, form field names for POST
 * and GET requests, platform IDs, sound preference key prefixes and build-time asset paths. Other
 * classes read these by name; for example, VCDeviceCheck uses the POST keys to build the device
 * registration body.
 */
namespace SolteDor.Core
{
    public class VCConfig
    {
        public const string ENV_STRING = @"";

        public const string SOLTEDOR_DEBUG_LOG_HEADER = "【SOLTEDOR】";

        /// <summary>
        /// Greedy match from the first opening brace to the last closing brace. The dot does not
        /// cross newlines by default, so a body spread over several lines will not match as a
        /// whole.
        /// </summary>
        public const string JSON_REGEX = @"\{(.*)\}";
        /// <summary>
        /// Bodies are sent as form-encoded key/value pairs, using the POST_KEY_ field names below
        /// as keys.
        /// </summary>
        public const string API_HTTP_CONTENT_TYPE = "application/x-www-form-urlencoded";

        /// <summary>
        /// Values are explicit and not sequential, so compare by name rather than by order or
        /// range.
        /// </summary>
        public enum ERROR_CODE : int
        {
            None = 0,
            Exception = 9999,
            Timeout = 9900,
            Transferred = 1003,
            AccountDeleted = 1004,
            Maintenance = 7000,
            MaintenanceParts = 7001,
            ForceUpdate = 8000
        }

        // POST
        public const string POST_KEY_UID = "dlap_uid";
        public const string POST_KEY_INSTALL_TOKEN = "install_token";
        public const string POST_KEY_PRIVATECODE = "private_code";
        public const string POST_KEY_PASSWORD = "password";
        public const string POST_KEY_DEVICE_UID = "device_uid";
        public const string POST_KEY_VID = "vid";
        public const string POST_KEY_OLD_VID = "old_vid";
        public const string POST_KEY_APPLI_VERSION = "appli_version";
        public const string POST_KEY_DEVICE_NAME = "device_name";
        public const string POST_KEY_CARRIER = "carrier";
        public const string POST_KEY_OS_VERSION = "os_version";
        public const string POST_KEY_TIMEZONE = "timezone";
        public const string POST_KEY_PLATFORM_ID = "platform_id";
        public const string POST_KEY_RETRY_COUNT = "retry_count";
        public const string POST_KEY_STATUS = "status";
        public const string POST_KEY_DATA = "data";
        public const string POST_KEY_RESULT = "result";
        public const string POST_KEY_ERROR = "error";
        public const string POST_KEY_ERROR_CODE = "error_status";
        public const string POST_KEY_ERROR_MESSAGE = "error_message";
        public const string POST_KEY_AES_KEY = "secret_key";
        public const string POST_KEY_PUSH_TOKEN = "push_token";
        public const string POST_KEY_AD_ID = "ad_id";
        public const string POST_KEY_PLAIN = "plain_flag";
        public const string POST_KEY_INTEGRATE = "integrate_flag";

        // get
        public const string GET_KEY_UID = "uid";
        public const string GET_KEY_PLATFORM_ID = "pfid";

        // PlatformID
        public enum PLATFORM_ID : int
        {
            iOS = 24,
            Android = 25,
            Amazon = 67,
            /// <summary>
            /// Editor shares 25 with Android, so the value 25 cannot tell the two apart, and
            /// converting it back to a name may give either.
            /// </summary>
            Editor = 25,
        }

        // VCSound
        public const string F_PREF_KEY_SOUND_VOLUME = "SOUND_VOLUME_";
        public const string B_PREF_KEY_SOUND_MUTE = "SOUND_MUTE_";
        public const string VCSOUND_DEBUG_LOG_TAG = "[VCSound]";

        // VCBuild 
        public const string BUILD_XCODE_PROJECT_PATH = @"/Unity-iPhone.xcodeproj/project.pbxproj";
        public const string BUILD_UNITY_IOS_ASSETS_PATH = "Assets/Plugins/iOS/assets";
        public const string BUILD_XCODE_IOS_ASSETS_PATH = "Libraries/Torsavan/V-CoDe/Plugins/iOS";
    }
}
