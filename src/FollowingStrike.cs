/*
 * Melee hit detection that sweeps a blade defined by a base and a tip transform. DoStrike starts
 * DoFollowStrike for _length seconds. At each end of frame, the coroutine interpolates between the
 * previous and current base and tip positions and raycasts along each sample, so a fast swing
 * still hits objects passed between frames. Each collider is hit at most once per strike through
 * DoHit. StrikeInfo carries one hit's point, direction, damage, strike and collider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public struct StrikeInfo
{
    public Vector3 point;
    public Vector3 direction;
    public float damage;
    public MeleeStrike strike;
    public Collider other;

    public StrikeInfo(Vector3 point, Vector3 direction, float damage, MeleeStrike strike, Collider other)
    {
        this.point = point;
        this.direction = direction;
        this.damage = damage;
        this.strike = strike;
        this.other = other;
    }

    public Health GetHealth()
    {
        // Returns null when the hit collider has no Health component.
        return other.GetComponent<Health>();
    }
}

[AddComponentMenu("Combat Kit/Melee Strikes/Following")]
public class FollowingStrike : MeleeStrike
{
    [SerializeField]
    private float _spacing = 0.1f;
    [SerializeField]
    private float _length = 1;
    [SerializeField]
    private Transform _baseTransform;
    [SerializeField]
    private Transform _tipTransform;
    [SerializeField]
    private LayerMask _layerMask;

    private Vector3 _prevBasePosition;
    private Vector3 _prevTipPosition;
    private float _lastStrikeTime;

    void Awake()
    {
        // Dating the last strike one length back lets a strike begin as soon as time advances.
        _lastStrikeTime = Time.time - _length;
    }

    public IEnumerator DoFollowStrike(float length)
    {
        HashSet<int> alreadyHit = new HashSet<int>();

        float startTime = Time.time;

        _prevBasePosition = _baseTransform.position;
        _prevTipPosition = _tipTransform.position;

        while (Time.time - startTime <= length)
        {
            yield return new WaitForEndOfFrame();

            int segments = 1;
            float dist = Vector3.Distance(_tipTransform.position, _prevTipPosition);

            if (dist > _spacing)
            {
                // Samples fall about _spacing apart along the tip's path: a 0.35 move with spacing
                // 0.1 gives floor(3.5) + 1 = 4 samples.
                segments = Mathf.FloorToInt(dist / _spacing) + 1;
            }

            // The ray length is the blade's current length and is used for every sample in this
            // frame.
            float meleeDist = Vector3.Distance(_baseTransform.position, _tipTransform.position);
            int mask = _layerMask.value;

            for (int i = segments; i > 0; i--)
            {
                float p = AnimUtil.RangeConvert(0f, segments, 0f, 1f, i);

                Vector3 basePos = Vector3.Lerp(_prevBasePosition, _baseTransform.position, p);
                Vector3 tipPos = Vector3.Lerp(_prevTipPosition, _tipTransform.position, p);
                Vector3 tipDir = (tipPos - basePos).normalized;
                Ray ray = new Ray(basePos, tipDir);

                RaycastHit hitInfo;

                // Instance IDs in alreadyHit keep one collider from being hit again by later
                // samples or frames of the same strike.
                if (Physics.Raycast(ray, out hitInfo, meleeDist, mask) && !alreadyHit.Contains(hitInfo.collider.GetInstanceID()))
                {
                    DoHit(hitInfo, 1);
                    Debug.DrawLine(basePos, (tipDir) * meleeDist + basePos, Color.red);
                    alreadyHit.Add(hitInfo.collider.GetInstanceID());
                }
                else
                {
                    Debug.DrawLine(basePos, (tipDir) * meleeDist + basePos, Color.white);
                }
            }

            _prevBasePosition = _baseTransform.position;
            _prevTipPosition = _tipTransform.position;
        }

        alreadyHit.Clear();
        alreadyHit = null;

        yield return null;
    }

    public override bool canStrike
    {
        get { return (Time.time - _lastStrikeTime > _length); }
    }

    public override void DoStrike()
    {
        // Same test as canStrike, so a new sweep cannot start while one is running.
        if (Time.time - _lastStrikeTime <= _length)
        {
            return;
        }

        Debug.Log("Doing Strike!");

        _lastStrikeTime = Time.time;
        StartCoroutine(DoFollowStrike(_length));
    }
}
