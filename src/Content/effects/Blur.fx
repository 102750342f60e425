float SampleWeights[15];
float2 SampleOffsets[15];
