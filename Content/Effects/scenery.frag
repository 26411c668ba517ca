varying vec3 v_WorldPos;
varying vec3 v_Normal;
varying vec2 v_TexCoord;

void main()
{
	vec4 base = vec4(1.0);
	if (UseTexture)
	{
		base = texture2D(BaseTexture, v_TexCoord);
		if (base.a < AlphaRefValue)
			discard;
	}
	float sun = 0.0;
	if (dot(LightDirection, LightDirection) > 0.0 && dot(v_Normal, v_Normal) > 0.0)
		sun = max(dot(normalize(v_Normal), -normalize(LightDirection)), 0.0);
	vec3 color = base.rgb * min(LightColor * (AmbientColor + DiffuseColor * sun), vec3(1.0));
	if (UseFog)
	{
		float fog = clamp((distance(v_WorldPos, CameraPosition) - 100.0) / max(FogFarEnd - 100.0, 1.0), 0.0, 1.0);
		color = mix(color, FogColour, fog);
	}
	gl_FragColor = vec4(color, base.a);
}
