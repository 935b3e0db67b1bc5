/*
 * Turns the play-end and user-data callbacks of a Script_SpriteStudio_PartsRoot on the same object
 * into C# events, so that several listeners can subscribe. The hookup happens in Awake, so the
 * root must already be on the object at that point.
 */
using UnityEngine;

public class SpriteStudioCallbackWrapper : MonoBehaviour {
    public delegate void OnUserDataFull(GameObject objectControl, string partsName, Library_SpriteStudio.AnimationData animationDataParts, int animationNo, int frameNoDecode, int frameNoKeyData, Library_SpriteStudio.KeyFrame.ValueUser.Data data , bool flagWayBack);
    public delegate void OnUserDataSimple(string data);
    public delegate bool OnPlayEnd(GameObject objectControl);

    public event OnUserDataFull onUserDataFull;
    public event OnUserDataSimple onUserDataSimple;
    public event OnPlayEnd onPlayEnd;

    private void Awake() {
        Script_SpriteStudio_PartsRoot Root = GetComponent<Script_SpriteStudio_PartsRoot>();
        if(Root != null) 
        {
            Root.FunctionPlayEnd = callBackPlayEnd;
            Root.FunctionUserData = callBackUserData;
        }
    }

    private void OnDestroy() {
        // Clearing every event on destroy drops this object's references to its listener
        // delegates.
        onUserDataFull = null;
        onPlayEnd = null;
        onUserDataSimple = null;
    }

    private bool callBackPlayEnd(GameObject objectControl)
    {
        // Every subscriber is called, because &= does not short-circuit. The result is true only
        // when all of them return true, and it is also true when nobody is listening.
        bool result = true;
        if(onPlayEnd != null) {
            foreach(OnPlayEnd param in onPlayEnd.GetInvocationList()) {
                result &= param(objectControl);
            }
        }
        return result;
    }

    private void callBackUserData(GameObject objectControl, string partsName, Library_SpriteStudio.AnimationData animationDataParts, int animationNo, int frameNoDecode, int frameNoKeyData, Library_SpriteStudio.KeyFrame.ValueUser.Data data, bool flagWayBack)
    {
        // 普通に返す
        if(onUserDataFull != null) {
            onUserDataFull(objectControl , partsName , animationDataParts , animationNo , frameNoDecode , frameNoKeyData , data , flagWayBack);
        }

        // 文字列だったら文字列で返す
        if(data.IsText && onUserDataSimple != null) {
            // Text key data reaches both events: the full form above and just the string here.
            onUserDataSimple(data.Text);
        }
    }
}
