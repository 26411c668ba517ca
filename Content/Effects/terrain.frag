varying vec3 v_WorldPos;
varying vec3 v_Normal;
varying vec2 v_TexCoord;
varying vec4 v_Weights;

void main()
{
	vec4 w = v_Weights;
	float rest = max(1.0 - (w.x + w.y + w.z + w.w), 0.0);
	vec3 ground = texture2D(Texture0, v_TexCoord * TextureTileScale0).rgb * w.x
		+ texture2D(Texture1, v_TexCoord * TextureTileScale1).rgb * w.y
		+ texture2D(Texture2, v_TexCoord * TextureTileScale2).rgb * w.z
		+ texture2D(Texture3, v_TexCoord * TextureTileScale3).rgb * w.w
		+ texture2D(Texture4, v_TexCoord * TextureTileScale4).rgb * rest;
	float sun = 0.0;
	if (dot(LightDirection, LightDirection) > 0.0 && dot(v_Normal, v_Normal) > 0.0)
		sun = max(dot(normalize(v_Normal), -normalize(LightDirection)), 0.0);
	vec3 color = ground * min(LightColor * (AmbientColor + DiffuseColor * sun), vec3(1.0));
	if (IsFogActive)
	{
		float fog = clamp((distance(v_WorldPos, CameraPosition) - 100.0) / max(FogEnd - 100.0, 1.0), 0.0, 1.0);
		color = mix(color, FogColor, fog);
	}
	gl_FragColor = vec4(color, 1.0);
}
