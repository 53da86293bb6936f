using UnityEngine;
using UnityEngine.UI;

namespace StarterAssets
{
    public class MouseSensitivityControl : MonoBehaviour
    {
        [SerializeField] private Slider _slider;

        [SerializeField] private string _sensitivityParameter = "SensitivityLevel";

        [SerializeField] private ThirdPersonController _player;

        private void Awake()
        {
            // The listener is added in Awake, before Start loads the saved value, so the loaded
            // value also reaches the player.
            _slider.onValueChanged.AddListener(SetSensitivity);
        }

        private void Start()
        {
            // The current slider value is the default used when no saved key exists. The player
            // gets the value even when it leaves the slider unchanged and no change event fires.
            _slider.value = PlayerPrefs.GetFloat(_sensitivityParameter, _slider.value);
            SetSensitivity(_slider.value);
        }

        private void OnDisable()
        {
            // The value is saved on disable, so it persists between sessions.
            PlayerPrefs.SetFloat(_sensitivityParameter, _slider.value);
        }

        public void SetSensitivity(float value)
        {
            _player.CameraLookSensitivity = _slider.value;
        }
    }
}
