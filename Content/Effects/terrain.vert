// Terrain: up to five ground textures blended by the vertex weights (x, y, z, w for textures 0-3, the rest for
// texture 4), each tiled by its scale; sun and ambient light, linear fog from 100 m to FogEnd.
varying vec3 v_WorldPos;
varying vec3 v_Normal;
varying vec2 v_TexCoord;
varying vec4 v_Weights;

void main()
{
	vec4 world = vec4(in_Position.xyz, 1.0) * World;
	v_WorldPos = world.xyz;
	v_Normal = (vec4(in_Normal.xyz, 0.0) * World).xyz;
	v_TexCoord = in_TexCoord.xy;
	v_Weights = in_Weights;
	FX_POSITION(world * ViewProjection);
}
