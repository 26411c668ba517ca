varying vec3 v_Normal;
varying vec2 v_TexCoord;

void main()
{
	vec4 base = texture2D(ColorMap, v_TexCoord);
	float sun = 0.0;
	if (dot(LightDirection, LightDirection) > 0.0 && dot(v_Normal, v_Normal) > 0.0)
		sun = max(dot(normalize(v_Normal), -normalize(LightDirection)), 0.0);
	vec3 light = min(LightColor * (AmbientColor + DiffuseColor * sun), vec3(1.0));
	vec3 color = base.rgb * light;
	// Instrument backlight: the night map's glowing panels show through however dark the cab is.
	if (BacklightOn)
		color = max(color, texture2D(NightMap, v_TexCoord).rgb);
	// A lit lamp or button: its light map adds on top.
	if (Illuminated)
		color += texture2D(LightMap, v_TexCoord).rgb;
	gl_FragColor = vec4(min(color, vec3(1.0)), base.a);
}
