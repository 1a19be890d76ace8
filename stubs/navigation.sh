#!/bin/sh
# The stand-in for the navigation program that the plug-in starts: it stays up until it is ended.
exec sleep 2147483647
