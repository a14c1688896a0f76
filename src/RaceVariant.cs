// claimed by h5 (in progress)
