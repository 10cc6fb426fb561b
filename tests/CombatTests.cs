using UnityEngine;
using Xunit;

public class CombatTests
{
    public CombatTests() { Host.Reset(); }

    #region Scene helpers

    /// <summary>Fired rounds that don't touch anything (pellets spawn overlapping), or solid ones.</summary>
    private static GameObject BulletPrefab(float speed, bool solid = false)
    {
        GameObject prefab = Host.CreatePrefab("Bullet");
        Rigidbody body = prefab.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.detectCollisions = solid;
        prefab.AddComponent<SphereCollider>().radius = 0.05f;
        Host.SetField(prefab.AddComponent<Bullet>(), "_speed", speed);
        return prefab;
    }

    private static GameObject FlamePrefab()
    {
        GameObject prefab = Host.CreatePrefab("Flame");
        prefab.AddComponent<Rigidbody>().useGravity = false;
        prefab.AddComponent<SphereCollider>().radius = 0.25f;
        prefab.AddComponent<Flame>();
        return prefab;
    }

    /// <summary>An inactive object holding the firearm with a one-clip-size of rounds and spare clips.</summary>
    private static T MakeFirearm<T>(GameObject owner, GameObject projectile, int rounds, int spareClips) where T : FireArm
    {
        T firearm = owner.AddComponent<T>();
        Host.SetField(firearm, "_projectile", projectile);
        firearm.SetClip(spareClips, 5, rounds);
        return firearm;
    }

    /// <summary>A gun with WeaponInput on Fire1/Fire2/R; the firearms live on the same object.</summary>
    private static GunController MakeGun(GameObject owner, FireArm primary, FireArm secondary, bool dualFire)
    {
        GunController gun = owner.AddComponent<GunController>();
        Host.SetField(gun, "_primary", primary);
        Host.SetField(gun, "_secondary", secondary);
        gun.allowDualFire = dualFire;
        owner.AddComponent<WeaponInput>()._weapon = gun;
        owner.SetActive(true);
        return gun;
    }

    private static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step();
        Host.SetKey(key, false);
        Host.Step();
    }

    private static int Count<T>() where T : Object
    {
        return Object.FindObjectsOfType(typeof(T)).Length;
    }

    #endregion Scene helpers

    #region Firearms

    [Fact]
    public void AutomaticFiresWhileHeldSpendsTheClipAndReloadsOnR()
    {
        GameObject owner = new GameObject("Gun");
        owner.SetActive(false);
        AutomaticFirearm rifle = MakeFirearm<AutomaticFirearm>(owner, BulletPrefab(10f), 2, 1);
        GunController gun = MakeGun(owner, rifle, null, false);
        int fired = 0, expended = 0, empty = 0;
        gun.OnFired += g => fired++;
        gun.OnAmmoExpend += f => expended++;
        gun.OnAmmoEmpty += f => empty++;

        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Host.SetMouseButton(0, false);
        Host.Step();

        Assert.True(fired > 0);
        Assert.Equal(2, expended);
        Assert.Equal(0, empty);
        Assert.Equal(2, Count<Bullet>());
        Assert.True(rifle.isClipEmpty);

        Press(KeyCode.R);
        Assert.Equal(2, rifle.clip.ammo);
        Assert.Equal(0, rifle.clip.clips);

        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Assert.Equal(4, expended);
        Assert.Equal(1, empty);
        Assert.Equal(4, Count<Bullet>());
    }

    [Fact]
    public void SemiAutomaticFiresOncePerPull()
    {
        GameObject owner = new GameObject("Pistol");
        owner.SetActive(false);
        SemiAutomaticFirearm pistol = MakeFirearm<SemiAutomaticFirearm>(owner, BulletPrefab(10f), 5, 0);
        MakeGun(owner, pistol, null, false);
        Host.Run(0.5f);

        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Host.SetMouseButton(0, false);
        Host.Run(0.1f);
        Assert.Equal(4, pistol.clip.ammo);

        Host.SetMouseButton(0, true);
        Host.Run(0.1f);
        Assert.Equal(3, pistol.clip.ammo);
        Assert.Equal(2, Count<Bullet>());
    }

    [Fact]
    public void ScatterFiresItsShotsForOneRound()
    {
        GameObject owner = new GameObject("Shotgun");
        owner.SetActive(false);
        ScatterFirearm shotgun = MakeFirearm<ScatterFirearm>(owner, BulletPrefab(10f), 4, 0);
        shotgun.shots = 6;
        MakeGun(owner, shotgun, null, false);

        Host.SetMouseButton(0, true);
        Host.Run(0.3f);

        Assert.Equal(3, shotgun.clip.ammo);
        Assert.Equal(6, Count<Bullet>());
        foreach (Bullet pellet in Object.FindObjectsOfType(typeof(Bullet))) {
            Assert.True(Vector3.Dot(pellet.transform.forward, Vector3.forward) > 0.9f);
        }
    }

    [Fact]
    public void FlamethrowerBurnsOneRoundPerBurstWithItsParticles()
    {
        GameObject particles = Host.CreatePrefab("Fire");
        particles.AddComponent<ParticleSystem>();
        GameObject owner = new GameObject("Flamethrower");
        owner.SetActive(false);
        FlamethrowerFirearm thrower = MakeFirearm<FlamethrowerFirearm>(owner, FlamePrefab(), 3, 0);
        Host.SetField(thrower, "_particlePrefab", particles);
        Host.SetField(thrower, "_rateOfEmittion", 10f);
        thrower.burnLength = 0.5f;
        MakeGun(owner, thrower, null, false);
        Host.Step();
        ParticleGrp group = Object.FindObjectOfType<ParticleGrp>();
        ParticleSystem system = group.GetComponent<ParticleSystem>();
        Assert.False(group.isEmitting);
        Assert.False(system.enableEmission);

        Press(KeyCode.Mouse0);
        Host.Run(0.3f);
        Assert.True(thrower.isFiring);
        Assert.True(group.isEmitting && system.enableEmission);
        Assert.Equal(2, thrower.clip.ammo);
        Assert.True(Count<Flame>() >= 3);

        Host.Run(0.4f);
        Assert.False(thrower.isFiring);
        Assert.False(group.isEmitting || system.enableEmission);
        Assert.Equal(0, Count<Flame>());
        Assert.Equal(2, thrower.clip.ammo);
    }

    [Fact]
    public void SecondaryFiresOnFire2AndBothOnlyWithDualFire()
    {
        GameObject owner = new GameObject("Combo");
        owner.SetActive(false);
        AutomaticFirearm rifle = MakeFirearm<AutomaticFirearm>(owner, BulletPrefab(10f), 5, 0);
        ScatterFirearm shotgun = MakeFirearm<ScatterFirearm>(owner, BulletPrefab(10f), 5, 0);
        Host.SetField(rifle, "_rateOfFire", 2f);
        Host.SetField(shotgun, "_rateOfFire", 2f);
        GunController gun = MakeGun(owner, rifle, shotgun, false);

        Host.SetMouseButton(0, true);
        Host.SetMouseButton(1, true);
        Host.Run(0.3f);
        Assert.Equal(5, shotgun.clip.ammo);

        gun.allowDualFire = true;
        Host.Run(0.3f);
        Assert.Equal(4, rifle.clip.ammo);
        Assert.Equal(4, shotgun.clip.ammo);

        Host.SetMouseButton(0, false);
        Host.Run(0.5f);
        Assert.Equal(4, rifle.clip.ammo);
        Assert.Equal(3, shotgun.clip.ammo);
    }

    [Fact]
    public void ReloadRefillsOnlyAnEmptyClipAndNeedsAFullSpare()
    {
        GameObject owner = new GameObject("Gun");
        owner.SetActive(false);
        AutomaticFirearm rifle = MakeFirearm<AutomaticFirearm>(owner, BulletPrefab(10f), 3, 2);
        MakeGun(owner, rifle, null, false);

        Host.SetMouseButton(0, true);
        Host.Run(0.3f);
        Host.SetMouseButton(0, false);
        Press(KeyCode.R);
        Assert.Equal(2, rifle.clip.ammo);
        Assert.Equal(2, rifle.clip.clips);

        Host.SetMouseButton(0, true);
        Host.Run(1f);
        Host.SetMouseButton(0, false);
        Press(KeyCode.R);
        Press(KeyCode.R);
        Assert.Equal(3, rifle.clip.ammo);
        Assert.Equal(1, rifle.clip.clips);
    }

    #endregion Firearms
}
