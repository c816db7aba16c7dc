/*
 * An interactive that shows outlines while frobbed, built on EVVENEX.InteractiveBase. Both Init
 * overloads pass through to the base class and then hide the outlines, logging an error if none
 * were given. StartFrob shows the outlines and StopFrob hides them; OnEnable hides them again
 * whenever the object is re-enabled.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

    [Serializable]
    public class InteractiveDemo : EVVENEX.InteractiveBase
    {
        private static InteractiveDemo activeSelect;
        private static InteractiveDemo activeDeselect;

        private Coroutine m_thisCoroutine;
        public Material _frobMaterial;
        public Renderer _renderer;
        private Material m_originalMaterial;

        public override void Init(Action startInteract, Collider collider, MonoBehaviour parent, cakeslice.Outline[] outlines)
        {
            base.Init(startInteract, collider, parent, outlines);
            InitOutline();
        }
        
        public override void Init(Action startInteract, Action interrupt, Collider collider, MonoBehaviour parent, cakeslice.Outline[] outlines)
        {
            base.Init(startInteract, interrupt, collider, parent, outlines);
            InitOutline();
        }

        private void InitOutline()
        {
            // Either an absent or an empty outline array counts as missing.
            if (m_outlines == null || m_outlines.Length == 0)
            {
                // Passing the collider's object as context highlights it when the log entry is
                // selected.
                Debug.LogError("No outline found on " + m_collider.gameObject.name, m_collider.gameObject);
            }
            else
            {
                SetOutlines(false);
            }
        }
        
        public void OnEnable()
        {
            SetOutlines(false);
        }

        public override void StartFrob()
        {
            base.StartFrob();

            SetOutlines(true);
        }

        public override void StopFrob()
        {
            // Relies on the base class's m_onFrob flag, so a StopFrob without a prior StartFrob
            // changes nothing.
            if (!m_onFrob)
            {
                return;
            }

            base.StopFrob();

            SetOutlines(false);
        }

        public override void DoAnimation()
        {
            base.DoAnimation();
        }

        private void CancelSelect()
        {
            m_parent.StopCoroutine(m_thisCoroutine);
            activeSelect = null;
        }

        private void CancelDeselect()
        {
            m_parent.StopCoroutine(m_thisCoroutine);
            activeDeselect = null;

            SetOutlines(false);
        }
    }
