// Batched scenery objects (vertices already in world space): optional texture with alpha test, sun and ambient
// light, optional linear fog from 100 m to FogFarEnd.
varying vec3 v_WorldPos;
varying vec3 v_Normal;
varying vec2 v_TexCoord;

void main()
{
	v_WorldPos = in_Position.xyz;
	v_Normal = in_Normal.xyz;
	v_TexCoord = in_TexCoord.xy;
	FX_POSITION(vec4(in_Position.xyz, 1.0) * WorldViewProjection);
}
