// Cab interior: the colour map lit by the sun and ambient light; the cab's own lights add their maps.
varying vec3 v_Normal;
varying vec2 v_TexCoord;

void main()
{
	vec4 world = vec4(in_Position.xyz, 1.0) * World;
	v_Normal = (vec4(in_Normal.xyz, 0.0) * World).xyz;
	v_TexCoord = in_TexCoord.xy;
	FX_POSITION(world * ViewProjection);
}
