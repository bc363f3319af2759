/*
 * Lets an observer step the CameraController's transform through a set of seat points with the
 * Fire1 button. OnEnable picks the two-seat or single-seat array by GameManager.isMultiplayer and
 * caches that transform. Each press in Update then starts a two-second LeanTween move to the next
 * point, alongside a two-second rotation driven by its own timer.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ObserverMovement : MonoBehaviour
{
    Transform[] _spawnPoints;
    public Transform[] singleSeatpoints;
    public Transform[] twoSeatpoints;
    private int _currentspawnPoint;
    private float _rotationTimer;
    private Vector3 _Target = new Vector3(0, 1, 0);
    private bool _isRotating;
    private Quaternion _CUrrentRotation;
    private Quaternion _newRotation;
    Transform _ObserverTransform;

    private void OnEnable()
    {
        if (GameManager.isMultiplayer)
        {
            _spawnPoints = twoSeatpoints;
        }
        else
        {
            _spawnPoints = singleSeatpoints;
        }

        _ObserverTransform = CameraController.Instance.transform;
    }

    private void Update()
    {
        if (!GameManager.isObserver)
        {
            return;
        }

        // Presses are ignored while the previous move tween is still running, so the index and
        // targets aren't replaced mid-move.
        if (Input.GetButtonDown("Fire1") && !LeanTween.isTweening(_ObserverTransform.gameObject))
        {
            // Wraps to 0 past the end; starting from 0, three points are visited in the order 1,
            // 2, 0, 1.
            _currentspawnPoint = _currentspawnPoint + 1;
            if (_currentspawnPoint >= _spawnPoints.Length)
            {
                _currentspawnPoint = 0;
            }

            LeanTween.move(_ObserverTransform.gameObject, _spawnPoints[_currentspawnPoint].position, 2f);
            _isRotating = true;
            _CUrrentRotation = _ObserverTransform.rotation;
            _newRotation = _spawnPoints[_currentspawnPoint].rotation;
            _rotationTimer = 0;
        }

        if (_isRotating)
        {
            _rotationTimer += Time.deltaTime;
            _ObserverTransform.rotation = Quaternion.Slerp(_CUrrentRotation, _newRotation, _rotationTimer / 2f);
            if (_rotationTimer > 2)
            {
                _isRotating = false;
            }
        }
    }
}
