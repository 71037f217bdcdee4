/*
 * Exposes a Gaussian blur camera effect whose fields are copied onto the material in updateShader
 * and written to or read from JSON under the same underscore-prefixed names.
 */
using UnityEngine;
using System;
using ni.serialization;
using ni.camera.effects;

namespace App.LevelEditor
{
    [ExecuteInEditMode]
    public class GaussianBlurEffect : BaseCameraEffect
    {
        /// <summary>
        /// The Range limits only bound the inspector sliders; values set from code or loaded by
        /// _unSerializeImpl are not clamped.
        /// </summary>
        [Range(0, 30)]
        public float Radius = 15;
        public float Resolution = 800;
        [Range(0, 100)]
        public float HorizontalStep = 0.5f;
        [Range(0, 100)]
        public float VerticalStep = 0.5f;
        [Range(0, 2)]
        public float Brightness = 1;
        public GaussianBlurEffect() { }
        public override void updateOnAwake() 
        {
            shader = Shader.Find("VellaLio/Blur/GaussianBlur");
		}

        public override void updateShader() 
        {
            material.SetFloat("_Radius", Radius);
            material.SetFloat("_Resolution", Resolution);
            material.SetFloat("_HorizontalStep", HorizontalStep);
            material.SetFloat("_VerticalStep", VerticalStep);
            material.SetFloat("_Brightness", Brightness);
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("_Radius", Radius);
            serializer.add("_Resolution", Resolution);
            serializer.add("_HorizontalStep", HorizontalStep);
            serializer.add("_VerticalStep", VerticalStep);
            serializer.add("_Brightness", Brightness);
        }

        /// <summary>
        /// Base state is read without reinitializing, then the fields; missing keys give 0, so a
        /// record without _Brightness loads a brightness of 0 instead of 1. onCreated runs once at
        /// the end, and only when reinitialize is set.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool reinitialize)
        {
            base._unSerializeImpl(serializer, false);
            Radius = serializer.getFloat("_Radius", 0);
            Resolution = serializer.getFloat("_Resolution", 0);
            HorizontalStep = serializer.getFloat("_HorizontalStep", 0);
            VerticalStep = serializer.getFloat("_VerticalStep", 0);
            Brightness = serializer.getFloat("_Brightness", 0);
            if (reinitialize) { onCreated(); }
        }
    }
}
