/*
 * Exposes a camera cloud effect whose inspector fields are pushed to a shader material and saved
 * to or loaded from JSON. updateOnAwake picks the shader, and updateShader copies every field onto
 * the material under an underscore-prefixed property name. serialize and _unSerializeImpl write
 * and read those same keys, so saved data lines up with the material property names. The
 * ExecuteInEditMode attribute lets these members run in the editor as well as in play mode.
 */
using UnityEngine;
using ni.serialization;
using ni.camera.effects;

namespace App.LevelEditor
{
    [ExecuteInEditMode]
    public class CloudsEffect : BaseCameraEffect
    {
        public float Amount = 0.9f;
        public float Cloudiness = 1; 
        public float Direction;
        public float Transparancy = 0.25f;
        public float Switch0;
        public float Switch1;
        public float Switch2;
        public float SwitchColor;
        public Color Color;
        public float Speed = 0.001f;
        public CloudsEffect() { }
        /// <summary>
        /// Only selects the shader by path; Shader.Find returns null if no shader with that path is
        /// included.
        /// </summary>
        public override void updateOnAwake() 
        {
            shader = Shader.Find("VellaLio/Clouds/Clouds");
		}

        public override void updateShader() 
        {
            material.SetFloat("_Amount", Amount);
            material.SetFloat("_Cloudiness", Cloudiness);
            material.SetFloat("_Direction", Direction);
            material.SetFloat("_Transparancy",Transparancy);
            material.SetFloat("_Switch0",Switch0);
            material.SetFloat("_Switch1",Switch1);
            material.SetFloat("_Switch2",Switch2);
            material.SetFloat("_SwitchColor",SwitchColor);
            material.SetColor("_Color", Color);
            material.SetFloat("_Speed", Speed);
        }

        /// <summary>
        /// Base state is written first, then each field; the color is stored as a string through
        /// SerializerHelper so colorFromString can read it back.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("_Amount", Amount);
            serializer.add("_Cloudiness", Cloudiness);
            serializer.add("_Direction", Direction);
            serializer.add("_Transparancy", Transparancy);
            serializer.add("_Switch0", Switch0);
            serializer.add("_Switch1", Switch1);
            serializer.add("_Switch2", Switch2);
            serializer.add("_SwitchColor", SwitchColor);
            serializer.add("_Color", SerializerHelper.stringFromColor(Color));
            serializer.add("_Speed", Speed);
        }

        /// <summary>
        /// The base is passed false so onCreated runs at most once, after this class's fields are
        /// restored. An absent key reads as 0, not as the field's initializer, so a record without
        /// _Cloudiness loads 0 rather than 1.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool reinitialize)
        {
            base._unSerializeImpl(serializer, false);
            Amount = serializer.getFloat("_Amount", 0);
            Cloudiness = serializer.getFloat("_Cloudiness", 0);
            Direction = serializer.getFloat("_Direction", 0);
            Transparancy = serializer.getFloat("_Transparancy", 0);
            Switch0 = serializer.getFloat("_Switch0", 0);
            Switch1 = serializer.getFloat("_Switch1", 0);
            Switch2 = serializer.getFloat("_Switch2", 0);
            SwitchColor = serializer.getFloat("_SwitchColor", 0);
            Color = SerializerHelper.colorFromString(serializer.getString("_Color", string.Empty));
            Speed = serializer.getFloat("_Speed", 0);
            if (reinitialize) { onCreated(); }
        }
    }
}
