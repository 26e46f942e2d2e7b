/*
 * Finds shaders by name and makes materials from them; each GetMaterial call builds a new
 * material, which DisposeMaterial destroys.
 */
using UnityEngine;

public class ShaderManager
{
    public static Shader GetShader(string name)
    {
        return Shader.Find(name);
    }

    /// <summary>
    /// A new material of the named shader.
    /// </summary>
    public static Material GetMaterial(string name)
    {
        Shader shader = GetShader(name);
        // An unknown shader name gives null, not a material.
        return shader == null ? null : new Material(shader);
    }

    public static void DisposeMaterial(Material material)
    {
        if (material != null)
            Object.Destroy(material);
    }
}
