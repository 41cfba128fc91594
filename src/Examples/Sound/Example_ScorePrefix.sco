; Example score prefix for Lindenmayer Tool: the notes it writes follow these lines.
; Table 1, played by every instrument of Example_Orchestra1.orc: a sine wave.
f1 0 16384 10 1
