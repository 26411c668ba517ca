// Water surface: a flat quad; the reflection map is sampled where the reflected camera saw this point,
// the normal map scrolls along the wind in two layers.
varying vec4 v_ReflectionPos;
varying vec3 v_WorldPos;
varying vec4 v_BumpUV;

void main()
{
	vec4 world = vec4(in_Position.xyz, 1.0) * xWorld;
	v_WorldPos = world.xyz;
	v_ReflectionPos = (world * xReflectionView) * xProjection;
	vec2 wind = xWindDirection.xz;
	wind = dot(wind, wind) > 0.0 ? normalize(wind) : vec2(1.0, 0.0);
	vec2 uv = in_TexCoord.xy * 10.0 / max(xWaveLength, 0.01);
	float drift = xTime * 0.002;
	v_BumpUV.xy = uv + wind * drift;
	v_BumpUV.zw = uv * 0.7 + vec2(-wind.y, wind.x) * drift * 0.6;
	FX_POSITION((world * xView) * xProjection);
}
