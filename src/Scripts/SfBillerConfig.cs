/*
 * Inspector fields choosing the biller, NONE or UNIBILL, for Android, iOS and the editor.
 */
using UnityEngine;

public class SfBillerConfig : MonoBehaviour {

    public enum enBillers
    {
        NONE,
        UNIBILL
    }

    public enBillers _androidBiller;
    public enBillers _iosBiller;
    public enBillers _editorBiller;

}
