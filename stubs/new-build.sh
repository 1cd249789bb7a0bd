#!/bin/sh
# Stand-in for a downloaded build of the program being updated, a host this machine lacks.
echo "new build started from $0"
