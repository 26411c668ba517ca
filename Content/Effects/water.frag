varying vec4 v_ReflectionPos;
varying vec3 v_WorldPos;
varying vec4 v_BumpUV;

void main()
{
	vec3 bump = texture2D(xNormalTexture, v_BumpUV.xy).rgb + texture2D(xNormalTexture, v_BumpUV.zw).rgb - 1.0;
	vec2 perturbation = xWaveHeight * 0.02 * bump.rg;
	vec2 projected = v_ReflectionPos.xy / v_ReflectionPos.w;
	vec2 reflectionUV = vec2(projected.x * 0.5 + 0.5, -projected.y * 0.5 + 0.5) + perturbation;
	vec3 reflection = texture2D(xReflectionMap, reflectionUV).rgb;

	vec3 normal = normalize(vec3(bump.r * xWaveHeight, 2.0, bump.g * xWaveHeight));
	vec3 eye = normalize(xCamPos - v_WorldPos);
	float fresnel = clamp(dot(eye, normal), 0.0, 1.0);
	vec3 deepWater = vec3(0.10, 0.22, 0.26);
	vec3 color = mix(reflection, deepWater, fresnel * 0.55);

	vec4 mask = texture2D(xAlphaTexture, v_WorldPos.xz * xMapRadius + 0.5);
	gl_FragColor = vec4(color, mask.r * mask.a);
}
