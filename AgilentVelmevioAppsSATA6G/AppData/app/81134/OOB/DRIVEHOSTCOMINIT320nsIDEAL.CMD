# COMINIT/COMRESET stimulus: 6 bursts of 106.7 ns ALIGN primitives at 1.5 Gb/s separated by 320 ns
# idle gaps, repeated every trigger-output period (150000 bits = 100 us).
*RST
:FREQuency 1.5E9
:DIGital:PATTern ON
:VOLTage1:OFFSet 0
:VOLTage2:OFFSet 0
:VOLTage1 0.4
:VOLTage2 0.4
:OUTPut0:DIVider 150000
:OUTPut1 ON
:OUTPut2 ON
:ARM:SOURce MANual
