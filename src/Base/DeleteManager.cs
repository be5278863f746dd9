using System;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// A confirmation panel: confirming calls back with the id it was given, cancelling hides it.
    /// </summary>
    public class DeleteManager : MonoBehaviour
    {
        public GameObject panel;
        string id;
        Action<string> onConfirm;

        public void SetInfo(string id, Action<string> callback)
        {
            this.id = id;
            onConfirm = callback;
        }

        public void ShowPanel() => panel.SetActive(true);

        public void Confirm()
        {
            panel.SetActive(false);
            onConfirm?.Invoke(id);
        }

        public void Cancel() => panel.SetActive(false);
    }
}
