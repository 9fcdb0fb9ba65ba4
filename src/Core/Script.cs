/*
 * A plain record of an event name, an action and extra action parameters, all starting as empty
 * strings. Only AdditionalActionParams is marked optional for the XNA content serializer, so the
 * data may leave it out.
 */
namespace DrunkLib.Core
{
    public class Script
    {
        private string eventName;
        private string action;
        private string additionnalActionParams;

        public Script()
        {
            EventName = string.Empty;
            Action = string.Empty;
            AdditionalActionParams = string.Empty;
        }

        public string EventName
        {
            get { return eventName; }
            set { eventName = value; }
        }

        public string Action
        {
            get { return action; }
            set { action = value; }
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public string AdditionalActionParams
        {
            get { return additionnalActionParams; }
            set { additionnalActionParams = value; }
        }
    }
}
