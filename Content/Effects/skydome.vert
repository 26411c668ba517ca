// Sky ring around the camera (clouds): the texture tinted by the sky's light, faded out below the horizon.
varying vec3 v_WorldPos;
varying vec3 v_Normal;
varying vec2 v_TexCoord;

void main()
{
	vec4 world = vec4(in_Position.xyz, 1.0) * World;
	v_WorldPos = world.xyz;
	v_Normal = (vec4(in_Normal.xyz, 0.0) * World).xyz;
	v_TexCoord = in_TexCoord.xy;
	FX_POSITION((world * View) * Projection);
}
