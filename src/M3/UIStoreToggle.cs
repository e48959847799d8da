/*
 * Turns a Toggle on the same object into a category selector. When the toggle switches on, the
 * serialized event is raised with storeCategoryID; switching off raises nothing, and without a
 * Toggle nothing is wired.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
    public class UIStoreToggle : MonoBehaviour
    {
        [StoreCategory]
        public string storeCategoryID;

        [SerializeField]
        private StringUnityEvent onToggle;

        void Awake()
        {
            Toggle toggle = this.GetComponent<Toggle>();
            if (null == toggle)
            {
                return;
            }

            toggle.onValueChanged.AddListener(this.OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }
            this.onToggle.Invoke(this.storeCategoryID);
        }
    }
}
