/*
 * Pairs the action to perform with the kind of window to open for a help request.
 */
using SearchUnit;

public class OnHelpParameterNew
    {
        public ActionEnum ActionType { get; set; }

        public WindowsHelperEnum WindowOpenType { get; set; }
    }
