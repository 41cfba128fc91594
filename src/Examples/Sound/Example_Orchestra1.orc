; Example orchestra for the scores Lindenmayer Tool writes:
;   i<instrument> start duration p4 p5 p6 p7 p8
; p4 is a MIDI note number and p5 an amplitude (0dbfs is csound's default, 32768).
; The apostrophe steps a note through instruments 1 to 4; here all four play table 1
; from the score prefix, with a short fade in and out so notes don't click.

sr = 44100
ksmps = 32
nchnls = 1

instr 1, 2, 3, 4
  aenv linen p5, 0.01, p3, 0.01
  asig oscili aenv, cpsmidinn(p4), 1
  out asig
endin
