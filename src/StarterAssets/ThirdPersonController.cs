using UnityEngine;

namespace StarterAssets
{
    /// <summary>
    /// The player: W/A/S/D move it through its CharacterController, gravity pulls it down until it
    /// is grounded, Space jumps, and mouse X turns it, scaled by CameraLookSensitivity. On the ground
    /// it plays one footstep clip per stride, after letting its FootStepSwapper check the surface.
    /// While its CharacterController is disabled it only turns.
    /// </summary>
    public class ThirdPersonController : MonoBehaviour
    {
        public float MoveSpeed = 2.0f;
        public float JumpHeight = 1.2f;
        public float Gravity = -15.0f;
        public float StrideLength = 0.8f;
        public float CameraLookSensitivity = 1f;

        public AudioClip[] FootstepAudioClips;
        public AudioClip LandingAudioClip;
        public AudioClip JumpAudioClip;

        private CharacterController _controller;
        private Animator _animator;
        private AudioSource _audio;
        private float _verticalVelocity;
        private float _strideProgress;

        private void Start()
        {
            _controller = GetComponent<CharacterController>();
            _animator = GetComponent<Animator>();
            _audio = GetComponent<AudioSource>();
        }

        private void Update()
        {
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * CameraLookSensitivity, 0);
            if (!_controller.enabled) return; // no move and no fall speed while the controller is off

            var input = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            var move = transform.TransformDirection(input.normalized) * MoveSpeed;

            bool wasGrounded = _controller.isGrounded;
            bool jump = wasGrounded && Input.GetKeyDown(KeyCode.Space);
            if (jump)
            {
                _verticalVelocity = Mathf.Sqrt(JumpHeight * -2f * Gravity);
                PlayClip(JumpAudioClip);
            }
            else if (wasGrounded && _verticalVelocity < 0)
            {
                _verticalVelocity = -2f;
            }
            _verticalVelocity += Gravity * Time.deltaTime;

            _controller.Move((move + Vector3.up * _verticalVelocity) * Time.deltaTime);
            bool grounded = _controller.isGrounded;

            if (grounded && !wasGrounded)
            {
                PlayClip(LandingAudioClip);
            }

            if (grounded && move != Vector3.zero)
            {
                _strideProgress += move.magnitude * Time.deltaTime;
                if (_strideProgress >= StrideLength)
                {
                    _strideProgress = 0;
                    PlayFootstep();
                }
            }

            if (_animator != null)
            {
                _animator.SetFloat("Speed", move.magnitude);
                _animator.SetBool("Grounded", grounded);
                _animator.SetBool("Jump", jump);
                _animator.SetBool("FreeFall", !grounded && !jump && _verticalVelocity < 0);
            }
        }

        private void PlayFootstep()
        {
            var swapper = GetComponent<FootStepSwapper>();
            if (swapper != null)
            {
                swapper.CheckLayers();
            }

            if (FootstepAudioClips.Length > 0)
            {
                PlayClip(FootstepAudioClips[Random.Range(0, FootstepAudioClips.Length)]);
            }
        }

        private void PlayClip(AudioClip clip)
        {
            if (_audio != null && clip != null)
            {
                _audio.clip = clip;
                _audio.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Takes the footstep, jump and landing clips of a surface's collection.
        /// </summary>
        public void SwapFootSteps(FootStepCollection collection)
        {
            FootstepAudioClips = collection.footStepSounds.ToArray();
            JumpAudioClip = collection.jumpSound;
            LandingAudioClip = collection.landSound;
        }
    }
}
