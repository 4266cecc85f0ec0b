using BoneLib;
using BoneLib.BoneMenu;
using MelonLoader;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[assembly: MelonInfo(typeof(DomainExpansion.DomainMod), "Domain Expansion", "1.0.0", "Program")]

namespace DomainExpansion
{
    /// <summary>
    /// A few domain expansions from Jujutsu Kaisen.
    ///
    /// Each one surrounds the player with a sphere and bends the rigidbody
    /// forces of the loose bodies inside it until the domain lapses:
    ///
    ///   Gojo: Unlimited Void      -> bodies are held almost still
    ///   Sukuna: Malevolent Shrine -> bodies are jerked around at random
    ///   Mahito: Self-Embodiment   -> bodies are pulled to the center and spun
    ///   Jogo: Iron Mountain       -> bodies are thrown outward and up
    ///   Close Domain              -> ends the active domain
    /// </summary>
    public class DomainMod : MelonMod
    {
        private const float Radius = 15f;
        private const float Duration = 12f;
        private const float TickRate = 0.1f;

        private bool active;
        private GameObject dome;
        private Light domeLight;

        public override void OnInitializeMelon()
        {
            Page page = Page.Root.CreatePage("Domain Expansion", new Color(0.6f, 0f, 1f));
            page.CreateFunction("Gojo: Unlimited Void", Color.cyan, () => Expand(DomainType.UnlimitedVoid));
            page.CreateFunction("Sukuna: Malevolent Shrine", Color.red, () => Expand(DomainType.MalevolentShrine));
            page.CreateFunction("Mahito: Self-Embodiment", new Color(0.4f, 0.6f, 0.9f), () => Expand(DomainType.SelfEmbodiment));
            page.CreateFunction("Jogo: Iron Mountain", new Color(1f, 0.45f, 0f), () => Expand(DomainType.IronMountain));
            page.CreateFunction("Close Domain", Color.white, () => Close());
        }

        public override void OnSceneWasInitialized(int buildIndex, string sceneName) { Close(); }

        private void Expand(DomainType type)
        {
            // Only one domain at a time, and none without a player head.
            if (active || Player.Head == null) return;
            active = true;
            // The center is fixed where the head was at cast time; the domain does not follow the
            // player.
            Vector3 center = Player.Head.position;
            BuildVisuals(type, center);
            MelonCoroutines.Start(Run(type, center));
            LoggerInstance.Msg($"Domain Expansion: {type}");
        }

        private void Close()
        {
            active = false;
            // Null checks let Close run any number of times.
            if (dome != null) UnityEngine.Object.Destroy(dome);
            if (domeLight != null) UnityEngine.Object.Destroy(domeLight.gameObject);
            dome = null;
            domeLight = null;
        }

        // ---------- Visuals ----------

        private static Color DomainColor(DomainType t) => t switch
        {
            DomainType.UnlimitedVoid    => new Color(0.05f, 0.05f, 0.15f, 1f),
            DomainType.MalevolentShrine => new Color(0.35f, 0f, 0f, 1f),
            DomainType.SelfEmbodiment   => new Color(0.15f, 0.2f, 0.3f, 1f),
            _                           => new Color(0.6f, 0.2f, 0f, 1f)
        };

        private static Color LightColor(DomainType t) => t switch
        {
            DomainType.UnlimitedVoid    => new Color(0.6f, 0.8f, 1f),
            DomainType.MalevolentShrine => Color.red,
            DomainType.SelfEmbodiment   => new Color(0.5f, 0.7f, 1f),
            _                           => new Color(1f, 0.5f, 0.1f)
        };

        private void BuildVisuals(DomainType type, Vector3 center)
        {
            // Inverted ball so you read the domain from the inside.
            dome = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            dome.name = "DomainExpansion_Dome";
            // With no collider the dome blocks nothing inside or outside it.
            UnityEngine.Object.Destroy(dome.GetComponent<Collider>());
            dome.transform.position = center;
            // The primitive sphere is one unit across, so scaling by 2 × Radius matches the
            // OverlapSphere radius of 15.
            dome.transform.localScale = Vector3.one * Radius * 2f;
            MeshFilter mf = dome.GetComponent<MeshFilter>();
            Mesh mesh = UnityEngine.Object.Instantiate(mf.sharedMesh);
            // Swapping two indices of each triangle reverses its winding, so the faces point
            // inward and back-face culling no longer hides the sphere from inside. The mesh is a
            // copy, so the shared built-in sphere mesh is left unchanged.
            var tris = mesh.triangles;
            for (int i = 0; i < tris.Length; i += 3)
            { int t = tris[i]; tris[i] = tris[i + 1]; tris[i + 1] = t; }
            mesh.triangles = tris;
            mf.mesh = mesh;

            MeshRenderer mr = dome.GetComponent<MeshRenderer>();
            // Unlit shader so it reads as darkness, not a lit object.
            Shader unlit = Shader.Find("Universal Render Pipeline/Unlit") ?? Shader.Find("Unlit/Color");
            // If neither shader exists, the primitive's default material is kept and still tinted.
            if (unlit != null) mr.material = new Material(unlit);
            Color domainColor = DomainColor(type);
            mr.material.color = domainColor;
            // URP shaders read _BaseColor rather than the property behind material.color, so both
            // are set.
            if (mr.material.HasProperty("_BaseColor"))
                mr.material.SetColor("_BaseColor", domainColor);

            // Point light at the center so the void reads against the map.
            GameObject lightGo = new GameObject("DomainExpansion_Light");
            lightGo.transform.position = center;
            domeLight = lightGo.AddComponent<Light>();
            domeLight.type = LightType.Point;
            domeLight.range = Radius * 2f;
            domeLight.intensity = 3f;
            domeLight.color = LightColor(type);
        }

        // ---------- Effects ----------

        private IEnumerator Run(DomainType type, Vector3 center)
        {
            float end = Time.time + Duration;
            // Starting at zero makes the first pass apply effects at once instead of waiting one
            // tick.
            float nextTick = 0f;

            // Close clears active, so a menu close or scene load stops this loop on its next
            // frame; the Close below then runs again with nothing left to destroy.
            while (active && Time.time < end)
            {
                if (Time.time >= nextTick)
                {
                    nextTick = Time.time + TickRate;
                    foreach (Rigidbody rb in BodiesInside(center)) Apply(type, rb, center);

                    if (type == DomainType.IronMountain && domeLight != null)
                        domeLight.intensity = UnityEngine.Random.Range(2f, 5f); // eruption pulses
                }
                yield return null;
            }
            Close();
        }

        // OverlapSphere hits also include the player's own colliders, so skip
        // anything parented under the player rig.
        private List<Rigidbody> BodiesInside(Vector3 center)
        {
            List<Rigidbody> found = new List<Rigidbody>();
            HashSet<int> seen = new HashSet<int>();
            Transform playerRoot = Player.RigManager != null ? Player.RigManager.transform : null;

            foreach (Collider c in Physics.OverlapSphere(center, Radius))
            {
                Rigidbody rb = c.attachedRigidbody;
                // Kinematic bodies ignore forces, so they are skipped.
                if (rb == null || rb.isKinematic) continue;
                if (playerRoot != null && rb.transform.IsChildOf(playerRoot)) continue;
                // A body with several colliders is hit once per collider, so the set keeps its
                // force from being applied more than once per tick.
                if (seen.Add(rb.GetInstanceID())) found.Add(rb);
            }
            return found;
        }

        private static void Apply(DomainType type, Rigidbody rb, Vector3 center)
        {
            Vector3 toCenter = center - rb.worldCenterOfMass;
            switch (type)
            {
                case DomainType.UnlimitedVoid:
                    // Near-total hold: damp all motion and lift by half a tick of
                    // gravity, so each tick's fall ends about where it began.
                    rb.velocity *= 0.05f;
                    rb.angularVelocity *= 0.05f;
                    rb.AddForce(-Physics.gravity * (TickRate / 2f), ForceMode.VelocityChange);
                    break;

                case DomainType.MalevolentShrine:
                    // Sporadic random slashing: bodies jerk hard instead of
                    // being held.
                    if (UnityEngine.Random.value < 0.4f)
                    {
                        rb.AddForce(UnityEngine.Random.onUnitSphere * 8f, ForceMode.VelocityChange);
                        rb.AddTorque(UnityEngine.Random.onUnitSphere * 20f, ForceMode.VelocityChange);
                    }
                    break;

                case DomainType.SelfEmbodiment:
                    // Every body constantly drifts to the center of the domain
                    // and gets spun around.
                    rb.AddForce(toCenter.normalized * 25f, ForceMode.Acceleration);
                    // The torque size reuses Radius, so changing the domain size also changes the
                    // spin.
                    rb.AddTorque(UnityEngine.Random.onUnitSphere * Radius, ForceMode.Acceleration);
                    break;

                case DomainType.IronMountain:
                    // Random eruptions: bodies are thrown outward and up.
                    if (UnityEngine.Random.value < 0.25f)
                    {
                        // Outward plus twice up, normalized: a body level with the center gets
                        // about (0.45, 0.89) outward/up, times 12 m/s. A body exactly at the
                        // center has a zero outward part and goes straight up.
                        Vector3 blast = (-toCenter.normalized + Vector3.up * 2f).normalized;
                        rb.AddForce(blast * 12f, ForceMode.VelocityChange);
                    }
                    break;
            }
        }
    }

    public enum DomainType
    {
        UnlimitedVoid,
        MalevolentShrine,
        SelfEmbodiment,
        IronMountain,
    }
}
