/*
 * Holds one Inspector-set pageId string and defines no behaviour.
 */
using UnityEngine;

public class FacebookLike : MonoBehaviour
{

    #region Variables

    public string pageId;

    #endregion
}
