/*
 * Unity component that fills the Text on its object with the localized string for
 * _localizationKey. Awake caches the Text before the first OnEnable, and the text is refreshed
 * each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    [RequireComponent(typeof(Text))]
    internal class UiTextLocalizer : MonoBehaviour
    {
        [SerializeField]
        private string _localizationKey;

        [HideInInspector]
        private Text _targetTextComponent;

        void Awake()
        {
            _targetTextComponent = GetComponent<Text>();
        }

        void OnEnable()
        {
            UpdateText();
        }

        private void UpdateText()
        {
            string text = LocalizationManager.Instance.GetText(_localizationKey);
            _targetTextComponent.text = text;
        }
    }
}
