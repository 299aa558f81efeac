/*
 * Holds one notification action: its identifier, title and icon, whether it comes to the
 * foreground, and the MonoBehaviour and method name given as its handler.
 */
using UnityEngine;

namespace NotificationEnx {
    public class NotificationAction {
        public string Identifier;
        public string Title;
        public string Icon;

        public bool Foreground = true;
        public MonoBehaviour GameObject;
        public string HandlerMethod;

        public NotificationAction(string identifier, string title, MonoBehaviour handlerObject, string handlerMethodName = "") {
            Identifier = identifier;
            Title = title;
            GameObject = handlerObject;
            HandlerMethod = handlerMethodName;
        }
    }
}
