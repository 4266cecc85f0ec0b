using BoneLib;
using BoneLib.BoneMenu;
using DomainExpansion;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests share the one loaded mod and run in turn; each begins with a scene load.
public class DomainTests
{
    /// <summary>
    /// Drives the domain mod through the stub game by typed lines, the same way a player presses
    /// its menu buttons, then checks the bodies, dome and light that result. The mod is loaded once
    /// for the whole class, and its scene hook runs on every "load" line. Game.Do always runs at
    /// least one 0.02 s frame after each line, so the first physics step already happens inside
    /// Cast. Waits are given in seconds, and Game.Wait rounds them to whole frames.
    /// </summary>
    static DomainTests() { Game.LoadMod(typeof(DomainMod).Assembly); }

    /// <summary>
    /// Gives null once Destroy has taken an object out of the scene list, which is what the
    /// Assert.Null checks rely on.
    /// </summary>
    private static GameObject Find(string name) => GameObject.Scene.FirstOrDefault(g => g.name == name);

    private static GameObject Dome() => Find("DomainExpansion_Dome");

    private static Rigidbody Cast(string domain)
    {
        Game.Do("load Hub");
        // The prop is spawned after the load, because the load destroys every object already in
        // the scene. It sits 3 m along x from the head, which is at the origin.
        Rigidbody body = Game.Spawn(new Vector3(3f, 2f, 0f), false);
        Game.Do(domain);
        return body;
    }

    [Fact]
    public void LoadingBuildsTheMenuPage()
    {
        Page page = Assert.Single(Page.Root.Pages);
        Assert.Equal("Domain Expansion", page.Name);
        // Four domains plus Close Domain, the five labels these tests press.
        Assert.Equal(5, page.Buttons.Count);
    }

    [Fact]
    public void UnlimitedVoidHoldsBodiesInsideUnderADarkDome()
    {
        Rigidbody near = Cast("Gojo: Unlimited Void");
        Rigidbody far = Game.Spawn(new Vector3(30f, 2f, 0f), false);
        // The far prop falls freely, and the stub floor clamps it at y = 0 well within the 50
        // frames. The near prop must still be above 1.2.
        Game.Wait(1f);
        Assert.True(near.transform.position.y > 1.2f);
        Assert.Equal(0f, far.transform.position.y);
        Assert.Equal(30f, Dome().transform.localScale.x);
        Assert.Equal(new Color(0.05f, 0.05f, 0.15f, 1f), Dome().GetComponent<MeshRenderer>().material.color);
        Light light = Find("DomainExpansion_Light").GetComponent<Light>();
        Assert.Equal(LightType.Point, light.type);
        Assert.Equal(Player.Head.position, light.transform.position);
    }

    [Fact]
    public void MalevolentShrineJerksBodiesAway()
    {
        Rigidbody body = Cast("Sukuna: Malevolent Shrine");
        Game.Wait(3f);
        // Left alone it would lie on the floor below where it stood.
        Assert.True((body.transform.position - new Vector3(3f, 0f, 0f)).magnitude > 0.5f);
    }

    [Fact]
    public void SelfEmbodimentPullsToTheCentreAndSpins()
    {
        Rigidbody body = Cast("Mahito: Self-Embodiment");
        Game.Wait(0.5f);
        // It started at x = 3, so x below 2.5 means at least 0.5 m of travel toward the centre.
        Assert.True(body.transform.position.x < 2.5f);
        Assert.True(body.angularVelocity.magnitude > 0f);
    }

    [Fact]
    public void IronMountainThrowsUpAndOutward()
    {
        Rigidbody body = Cast("Jogo: Iron Mountain");
        // Polls for at most 100 × 0.1 s = 10 s and stops as soon as upward speed reaches 5.
        for (int i = 0; i < 100 && body.velocity.y < 5f; i++) Game.Wait(0.1f);
        Assert.True(body.velocity.y >= 5f && body.velocity.x > 0f);
    }

    [Fact]
    public void CloseDomainRemovesTheDomeAndLetsGo()
    {
        Rigidbody body = Cast("Gojo: Unlimited Void");
        Game.Do("Close Domain");
        Assert.Null(Dome());
        Assert.Null(Find("DomainExpansion_Light"));
        Game.Wait(0.5f);
        // Free fall resumes. Over 25 frames the stub drops 0.02 × 0.02 × 9.81 × (1 + … + 25) ≈
        // 1.28 m from y = 2, leaving y ≈ 0.72.
        Assert.True(body.transform.position.y < 1f);
    }

    [Fact]
    public void SceneLoadEndsTheDomain()
    {
        Cast("Gojo: Unlimited Void");
        // At 6 s the first domain is halfway through its 12 s. The 8 s wait below carries its
        // clock past 12 s while the new domain is only about 8 s old.
        Game.Wait(6f);
        Game.Do("load Arena");
        Game.Do("Jogo: Iron Mountain");
        Assert.NotNull(Dome());
        // Had the old loop gone on, it would have closed the new domain at its own 12 s.
        Game.Wait(8f);
        Assert.NotNull(Dome());
    }

    [Fact]
    public void RulesOfCasting()
    {
        // One domain at a time.
        Cast("Gojo: Unlimited Void");
        Game.Do("Sukuna: Malevolent Shrine");
        Assert.Single(GameObject.Scene, g => g.name == "DomainExpansion_Dome");
        // It lapses after 12 s.
        Game.Wait(11.8f);
        Assert.NotNull(Dome());
        // Cast and the Shrine line each added one frame, so about 11.84 s have passed before this
        // wait and about 12.24 s after it.
        Game.Wait(0.4f);
        Assert.Null(Dome());
        // No domain without a player head.
        Object.Destroy(Player.Head.gameObject);
        Game.Do("Gojo: Unlimited Void");
        Assert.Null(Dome());
    }

    [Fact]
    public void PlayerBodiesAreLeftAlone()
    {
        Game.Do("load Hub");
        Game.Do("Sukuna: Malevolent Shrine");
        Game.Wait(3f);
        // "Rig body" is parented under the rig, and zero spin shows the shrine passed it over.
        Assert.Equal(0f, Find("Rig body").GetComponent<Rigidbody>().angularVelocity.magnitude);
    }
}
